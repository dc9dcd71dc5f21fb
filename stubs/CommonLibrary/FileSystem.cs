// Stand-in for CommonLibrary.FileSystem (DSFile, DSDirectory), written from the calls the GroundSchool library makes.
// Paths reach it already full, so the SafeStorageFolder argument selects nothing.
using System;
using System.IO;

namespace CommonLibrary.FileSystem
{
    public static class DSFile
    {
        /// <summary>Progress of a copy, handed to the caller's callback.</summary>
        public class CopyFileHandler
        {
            public long CurrentBytes { get; internal set; }
            public long TotalBytes { get; internal set; }
        }

        public static bool Exists(string path) => File.Exists(path);

        public static void Delete(string path) => File.Delete(path);

        public static void Copy(string source, string destination, bool overwrite = false) => File.Copy(source, destination, overwrite);

        public static void Copy(string source, string destination, SafeStorageFolder folder, bool overwrite = false) => File.Copy(source, destination, overwrite);

        public static void CopyFileWithProgress(string source, string destination, Action<CopyFileHandler> progress, bool overwrite = false)
        {
            using (var input = File.OpenRead(source))
            using (var output = new FileStream(destination, overwrite ? FileMode.Create : FileMode.CreateNew))
            {
                var state = new CopyFileHandler { TotalBytes = Math.Max(1, input.Length) };
                var buffer = new byte[81920];
                int read;
                while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    output.Write(buffer, 0, read);
                    state.CurrentBytes += read;
                    progress?.Invoke(state);
                }
            }
        }

        /// <summary>The size of the file, 0 when there is none (AudioCriteria asks for the audio of every question).</summary>
        public static long GetFileSize(string path) => File.Exists(path) ? new FileInfo(path).Length : 0;

        public static byte[] ReadAllBytes(string path, SafeStorageFolder folder) => File.ReadAllBytes(path);

        public static void WriteAllBytes(string path, byte[] bytes) => File.WriteAllBytes(path, bytes);

        public static void WriteAllText(string path, string contents) => File.WriteAllText(path, contents);
    }

    public static class DSDirectory
    {
        public static void CreateDirectoryIfNotExists(string path) => Directory.CreateDirectory(path);
    }
}
