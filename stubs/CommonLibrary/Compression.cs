// Stand-in for CommonLibrary.Compression: single-file gzip, written from the calls the GroundSchool library makes.
using System;
using System.IO;
using System.IO.Compression;
using CommonLibrary.Exceptions;

namespace CommonLibrary.Compression
{
    public static class Compression
    {
        public static Result ZipFile(string sourceFile, string compressedFile) => Pipe(sourceFile, compressedFile, true);

        public static Result UnzipFile(string compressedFile, string destinationFile) => Pipe(compressedFile, destinationFile, false);

        private static Result Pipe(string from, string to, bool compress)
        {
            try
            {
                using (var input = File.OpenRead(from))
                using (var output = File.Create(to))
                {
                    if (compress)
                    {
                        using (var gzip = new GZipStream(output, CompressionMode.Compress))
                        {
                            input.CopyTo(gzip);
                        }
                    }
                    else
                    {
                        using (var gzip = new GZipStream(input, CompressionMode.Decompress))
                        {
                            gzip.CopyTo(output);
                        }
                    }
                }
                return Result.Ok();
            }
            catch (Exception ex)
            {
                return Result.Fail(ex.Message);
            }
        }
    }
}
