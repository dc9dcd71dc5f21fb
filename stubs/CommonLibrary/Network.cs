// Stand-in for CommonLibrary.Network (Reachability, NetworkHelper), written from the calls the GroundSchool library makes.
using System;
using System.IO;
using System.Net;
using System.Threading;

namespace CommonLibrary.Network
{
    public class Reachability
    {
        /// <summary>True when the host of the URL answers an HTTP request, whatever its status.</summary>
        public bool IsHostReachable(string url)
        {
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = "HEAD";
                request.Timeout = 5000;
                using (request.GetResponse())
                {
                    return true;
                }
            }
            catch (WebException ex)
            {
                ex.Response?.Dispose();
                return ex.Response != null;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    public static class NetworkHelper
    {
        /// <summary>Downloads the URL into the file; progress gets (file length, bytes so far); throws on failure or cancellation.</summary>
        public static void DownloadFile(string url, string destinationFile, CancellationToken token, Action<double, double> progress = null, int timeout = 100000)
        {
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(url);
                request.Timeout = timeout;
                using (token.Register(request.Abort))
                using (var response = request.GetResponse())
                using (var input = response.GetResponseStream())
                using (var output = File.Create(destinationFile))
                {
                    var total = (double)response.ContentLength;
                    var current = 0.0;
                    var buffer = new byte[81920];
                    int read;
                    while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        token.ThrowIfCancellationRequested();
                        output.Write(buffer, 0, read);
                        current += read;
                        progress?.Invoke(total > 0 ? total : current, current);
                    }
                }
                token.ThrowIfCancellationRequested();
            }
            catch
            {
                if (File.Exists(destinationFile))
                {
                    File.Delete(destinationFile);
                }
                token.ThrowIfCancellationRequested();
                throw;
            }
        }
    }
}
