// Stand-in for the maker's servers, which the library reaches at hosts written in its code (pointed here by the
// tblSettings value AppServerURL): one HTTP server on 127.0.0.1, on a free port or the one given. It routes a request
// by its path to one endpoint; each endpoint lives in its own file of this partial class and adds its paths to
// `routes` from a method the constructor calls (the update server: GetUpdates.cs; the cloud API and sign-in: CloudSync.cs;
// app messages: AppMessages.cs; score reporting: StudyStatus.cs; the licence servers, which always refuse: Licence.cs).
// What the endpoints keep is in the SQLite file server.db of the data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using SQLite;

namespace GroundSchool.StandIn
{
    public partial class StandInServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly Dictionary<string, Action<HttpListenerContext>> routes = new Dictionary<string, Action<HttpListenerContext>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>The folder that holds the server's data (see each endpoint).</summary>
        public string DataFolder { get; }

        /// <summary>The server's address, e.g. http://127.0.0.1:5000: the value of tblSettings AppServerURL that points the library here.</summary>
        public string Url { get; }

        /// <summary>The SQLite file that holds what the endpoints keep (accounts, cloud sessions, telemetry, messages, reports).</summary>
        public string StorePath => Path.Combine(DataFolder, "server.db");

        private SQLiteConnection Store() => new SQLiteConnection(StorePath);

        /// <summary>Starts serving the data folder on the port given, or on a free one.</summary>
        public StandInServer(string dataFolder, int port = 0)
        {
            DataFolder = Directory.CreateDirectory(dataFolder).FullName;
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Url = $"http://127.0.0.1:{port}";

            routes["/"] = context => Send(context, 200, "OK");  // the library's reachability probes
            AddUpdateRoutes();
            AddCloudRoutes();
            AddMessageRoutes();
            AddStudyStatusRoutes();
            AddLicenceRoutes();

            listener.Prefixes.Add(Url + "/");
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Dispose() => listener.Close();

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }

                try
                {
                    Action<HttpListenerContext> route;
                    if (routes.TryGetValue(context.Request.Url.AbsolutePath, out route))
                    {
                        route(context);
                    }
                    else
                    {
                        Send(context, 404, "Not found");
                    }
                }
                catch (Exception e)
                {
                    // A client that went away (a cancelled download) leaves nothing to answer.
                    try { Send(context, 500, e.Message); } catch (Exception) { }
                }
            }
        }

        /// <summary>Answers with the body and its Content-Length.</summary>
        private static void Send(HttpListenerContext context, int status, byte[] body, string contentType = "application/octet-stream")
        {
            var response = context.Response;
            response.StatusCode = status;
            response.ContentType = contentType;
            response.ContentLength64 = body.Length;
            if (context.Request.HttpMethod != "HEAD")
            {
                response.OutputStream.Write(body, 0, body.Length);
            }
            response.Close();
        }

        private static void Send(HttpListenerContext context, int status, string text) =>
            Send(context, status, Encoding.UTF8.GetBytes(text), "text/plain; charset=utf-8");

        /// <summary>The bytes of the named part of a multipart/form-data request, or null.</summary>
        private static byte[] FormPart(HttpListenerContext context, string name)
        {
            var type = context.Request.ContentType ?? "";
            var at = type.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
            if (at < 0)
            {
                return null;
            }
            var delimiter = Encoding.ASCII.GetBytes("\r\n--" + type.Substring(at + 9).Split(';')[0].Trim('"', ' '));
            byte[] body;
            using (var buffer = new MemoryStream())
            {
                buffer.Write(delimiter, 0, 2);  // the first delimiter has no line break before it
                context.Request.InputStream.CopyTo(buffer);
                body = buffer.ToArray();
            }

            var headerEnd = Encoding.ASCII.GetBytes("\r\n\r\n");
            for (var start = IndexOf(body, delimiter, 0); start >= 0;)
            {
                var headers = start + delimiter.Length;
                var content = IndexOf(body, headerEnd, headers);
                var next = IndexOf(body, delimiter, headers);
                if (content < 0 || next < 0)
                {
                    return null;
                }
                var disposition = Encoding.UTF8.GetString(body, headers, content - headers);
                var match = System.Text.RegularExpressions.Regex.Match(disposition, "[; ]name=\"?([^\";\r\n]*)");
                if (match.Success && match.Groups[1].Value == name)
                {
                    var part = new byte[next - content - 4];
                    Array.Copy(body, content + 4, part, 0, part.Length);
                    return part;
                }
                start = next;
            }
            return null;
        }

        private static int IndexOf(byte[] data, byte[] pattern, int from)
        {
            for (var i = from; i <= data.Length - pattern.Length; i++)
            {
                var j = 0;
                while (j < pattern.Length && data[i + j] == pattern[j])
                {
                    j++;
                }
                if (j == pattern.Length)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>Runs the server on a data folder until it is stopped (Ctrl+C).</summary>
        public static int Main(string[] args)
        {
            if (args.Length < 1 || args.Length > 2)
            {
                Console.Error.WriteLine("usage: mono GroundSchool.StandInServer.exe <data folder> [port]");
                return 2;
            }

            using (var server = new StandInServer(args[0], args.Length > 1 ? int.Parse(args[1]) : 0))
            {
                Console.WriteLine($"Serving {server.DataFolder} on {server.Url} (set tblSettings AppServerURL to {server.Url})");
                Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }
    }
}
