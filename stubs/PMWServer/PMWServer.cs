// PMWServer: a small stand-in for the PMW document server, used by runs and tests of
// Publishing Manager here. It is NOT the real PMW server and knows nothing of its behaviour
// beyond what the client (001_PM7/src/Service/PMWService.cs, UploadFileHttpWebRequest) needs:
//
//   POST <base>/documents/raw?email=<user>&token=<token>&name=<file name>&objectType=..&objectSourceID=..
//   body = raw file bytes (Content-Type application/pdf)
//
//   wrong or missing email/token -> 401, text message
//   missing name                 -> 400, text message
//   otherwise                    -> body stored as <folder>/<file-name part of name>, 200 "Document <name> uploaded"
//   any other path or method     -> 404
//
// Listens on http://127.0.0.1:<port>/ with System.Net.HttpListener.

using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace PMWServer
{
    public class PMWServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _email;
        private readonly string _token;
        private Thread _thread;

        public int Port { get; }
        public string Folder { get; }

        /// <summary>Base address for the client, e.g. http://127.0.0.1:5000 (append /documents/raw).</summary>
        public string BaseAddress => "http://127.0.0.1:" + Port;

        public PMWServer(int port, string folder, string email, string token)
        {
            Port = port;
            Folder = Path.GetFullPath(folder);
            _email = email;
            _token = token;
            _listener.Prefixes.Add(BaseAddress + "/");
        }

        /// <summary>A TCP port on 127.0.0.1 that was free a moment ago.</summary>
        public static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public void Start()
        {
            Directory.CreateDirectory(Folder);
            _listener.Start();
            _thread = new Thread(Loop) { IsBackground = true, Name = "PMWServer" };
            _thread.Start();
        }

        public void Stop()
        {
            if (_listener.IsListening)
            {
                _listener.Stop();
            }
            _thread?.Join(2000);
            _thread = null;
        }

        public void Dispose()
        {
            Stop();
            _listener.Close();
        }

        private void Loop()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception) // HttpListenerException / ObjectDisposedException on Stop
                {
                    return;
                }

                try
                {
                    Handle(context);
                }
                catch (Exception ex)
                {
                    try { Reply(context.Response, 500, "Server error: " + ex.Message); } catch (Exception) { }
                }
            }
        }

        private void Handle(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string raw = request.RawUrl ?? "/";
            int q = raw.IndexOf('?');
            string path = q < 0 ? raw : raw.Substring(0, q);
            Dictionary<string, string> query = ParseQuery(q < 0 ? "" : raw.Substring(q + 1));

            if (request.HttpMethod != "POST" || !string.Equals(path.TrimEnd('/'), "/documents/raw", StringComparison.OrdinalIgnoreCase))
            {
                Reply(context.Response, 404, "Not found");
                return;
            }

            // Read the whole body first, also when refusing, so the client never writes into a closed connection.
            byte[] body;
            using (var buffer = new MemoryStream())
            {
                request.InputStream.CopyTo(buffer);
                body = buffer.ToArray();
            }

            query.TryGetValue("email", out string email);
            query.TryGetValue("token", out string token);
            if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty(token) || email != _email || token != _token)
            {
                Reply(context.Response, 401, "The e-mail or token is not valid.");
                return;
            }

            query.TryGetValue("name", out string name);
            // Only the file-name part: no path may leave the folder (split on / and \ on every OS).
            string fileName = name == null ? "" : name.Substring(name.LastIndexOfAny(new[] { '/', '\\' }) + 1).Trim();
            if (fileName.Length == 0 || fileName == "." || fileName == "..")
            {
                Reply(context.Response, 400, "The document name is missing.");
                return;
            }

            File.WriteAllBytes(Path.Combine(Folder, fileName), body);

            Reply(context.Response, 200, "Document " + fileName + " uploaded");
        }

        private static Dictionary<string, string> ParseQuery(string query)
        {
            var result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string part in query.Split('&'))
            {
                if (part.Length == 0) continue;
                int eq = part.IndexOf('=');
                string key = eq < 0 ? part : part.Substring(0, eq);
                string value = eq < 0 ? "" : part.Substring(eq + 1);
                result[Unescape(key)] = Unescape(value); // last one wins
            }
            return result;
        }

        private static string Unescape(string s)
        {
            try { return Uri.UnescapeDataString(s); } catch (Exception) { return s; }
        }

        private static void Reply(HttpListenerResponse response, int status, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            response.StatusCode = status;
            response.ContentType = "text/plain; charset=utf-8";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }
    }
}
