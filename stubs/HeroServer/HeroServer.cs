// A stand-in for the Hero upload server, used by runs and tests here. It is NOT the real
// server: it only speaks the small protocol that HeroManager (003_PublishingManager6) uses, and
// answers from its own in-memory state.
//
//   HTTP POST /UP/tokenrequest.mvc        body "pmid=<id>&pswd=<pw>"
//        -> "PASS|x|<session token>|..."   for the user/password given at start
//        -> "Waiting|x|<minutes>|..."      for the first BusyRequests requests
//        -> "FAIL|x||..."                  otherwise
//   HTTP POST /UP/uploadrequest.mvc (and /UP/uploadrequest_v200.mvc)
//        body "token=<session token>&fileid=<file id>" (sent raw, not url-encoded)
//        -> "2|x||..."                     session token not issued here
//        -> "1|x||..."                     a file for this file id already came in by FTP
//        -> "99|x|<file token>|..."        go and upload it to ftp://.../www/<file token>
//   FTP (FubarDev.FtpServer, passive mode, 127.0.0.1) rooted at Folder; files land in
//        Folder/www/<file token>.

using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Claims;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using FubarDev.FtpServer;
using FubarDev.FtpServer.AccountManagement;
using FubarDev.FtpServer.FileSystem.DotNet;
using Microsoft.Extensions.DependencyInjection;

namespace HeroServer
{
    public class HeroServer : IDisposable
    {
        private readonly object _lock = new object();
        private readonly HashSet<string> _sessionTokens = new HashSet<string>();
        private readonly Dictionary<string, string> _fileTokens = new Dictionary<string, string>(); // file token -> file id
        private int _sessionRequests;
        private HttpListener _http;
        private Task _httpLoop;
        private ServiceProvider _ftpServices;
        private IFtpServerHost _ftpHost;

        public HeroServer(int httpPort, int ftpPort, string folder, string user, string password)
        {
            HttpPort = httpPort;
            FtpPort = ftpPort;
            Folder = Path.GetFullPath(folder);
            User = user;
            Password = password;
        }

        public int HttpPort { get; }
        public int FtpPort { get; }
        public string Folder { get; }
        public string User { get; }
        public string Password { get; }
        public string FtpUser { get; set; } = "FTP_USERNAME";
        public string FtpPassword { get; set; } = "FTP_PASSWORD";
        /// <summary>How many session-token requests get "Waiting" before the server answers normally.</summary>
        public int BusyRequests { get; set; }
        public int BusyMinutes { get; set; } = 1;

        /// <summary>Where uploaded files land: Folder/www.</summary>
        public string UploadFolder => Path.Combine(Folder, "www");
        public string TokenRequestUrl => "http://127.0.0.1:" + HttpPort + "/UP/tokenrequest.mvc";
        public string UploadRequestUrl => "http://127.0.0.1:" + HttpPort + "/UP/uploadrequest.mvc";
        public string FtpUploadBase => "ftp://127.0.0.1:" + FtpPort + "/www";

        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Start()
        {
            Directory.CreateDirectory(UploadFolder);

            var services = new ServiceCollection();
            services.Configure<FtpServerOptions>(o => { o.ServerAddress = "127.0.0.1"; o.Port = FtpPort; });
            services.Configure<SimplePasvOptions>(o => o.PublicAddress = IPAddress.Loopback);
            services.Configure<DotNetFileSystemOptions>(o => o.RootPath = Folder);
            services.AddSingleton<IMembershipProvider>(new FtpMembership(FtpUser, FtpPassword));
            services.AddFtpServer(builder => builder.UseDotNetFileSystem());
            _ftpServices = services.BuildServiceProvider();
            _ftpHost = _ftpServices.GetRequiredService<IFtpServerHost>();
            _ftpHost.StartAsync(CancellationToken.None).GetAwaiter().GetResult();

            _http = new HttpListener();
            _http.Prefixes.Add("http://127.0.0.1:" + HttpPort + "/");
            _http.Start();
            _httpLoop = Task.Run(HttpLoop);
        }

        public void Stop()
        {
            if (_http != null)
            {
                _http.Close();
                try { _httpLoop.Wait(5000); } catch (AggregateException) { }
                _http = null;
            }
            if (_ftpHost != null)
            {
                _ftpHost.StopAsync(CancellationToken.None).Wait(5000);
                _ftpHost = null;
                _ftpServices.Dispose();
                _ftpServices = null;
            }
        }

        public void Dispose()
        {
            Stop();
        }

        private async Task HttpLoop()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = await _http.GetContextAsync();
                }
                catch (Exception) // listener closed
                {
                    return;
                }
                _ = Task.Run(() => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            try
            {
                string path = context.Request.Url.AbsolutePath;
                string body;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                {
                    body = reader.ReadToEnd();
                }

                string answer = null;
                if (context.Request.HttpMethod != "POST")
                    answer = null;
                else if (path.Equals("/UP/tokenrequest.mvc", StringComparison.OrdinalIgnoreCase))
                    answer = AnswerSessionRequest(body);
                else if (path.Equals("/UP/uploadrequest.mvc", StringComparison.OrdinalIgnoreCase)
                      || path.Equals("/UP/uploadrequest_v200.mvc", StringComparison.OrdinalIgnoreCase))
                    answer = AnswerFileRequest(body);

                if (answer == null)
                {
                    context.Response.StatusCode = 404;
                    answer = "Not found";
                }
                byte[] bytes = Encoding.UTF8.GetBytes(answer);
                context.Response.ContentType = "text/plain; charset=utf-8";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("HeroServer: " + ex.Message);
                try { context.Response.Abort(); } catch (Exception) { }
            }
        }

        // Split on the literal markers: first value runs up to the second marker, the second value
        // is everything after it. Both are form-decoded.
        private static bool Split(string body, string first, string second, out string a, out string b)
        {
            a = b = null;
            if (!body.StartsWith(first, StringComparison.Ordinal)) return false;
            int at = body.IndexOf(second, first.Length, StringComparison.Ordinal);
            if (at < 0) return false;
            a = WebUtility.UrlDecode(body.Substring(first.Length, at - first.Length));
            b = WebUtility.UrlDecode(body.Substring(at + second.Length));
            return true;
        }

        private string AnswerSessionRequest(string body)
        {
            lock (_lock)
            {
                _sessionRequests++;
                if (_sessionRequests <= BusyRequests)
                    return "Waiting|x|" + BusyMinutes + "|Server busy";

                string user, password;
                if (Split(body, "pmid=", "&pswd=", out user, out password) && user == User && password == Password)
                {
                    string token = Guid.NewGuid().ToString("N");
                    _sessionTokens.Add(token);
                    return "PASS|x|" + token + "|Session opened";
                }
                return "FAIL|x||The user name or password is wrong";
            }
        }

        private string AnswerFileRequest(string body)
        {
            lock (_lock)
            {
                string token, fileId;
                if (!Split(body, "token=", "&fileid=", out token, out fileId) || !_sessionTokens.Contains(token))
                    return "2|x||Invalid session token";
                if (fileId.Length == 0)
                    return "3|x||Missing file id";

                foreach (var pair in _fileTokens)
                {
                    if (pair.Value == fileId && File.Exists(Path.Combine(UploadFolder, pair.Key)))
                        return "1|x||Received and processed";
                }

                string fileToken = Guid.NewGuid().ToString("N");
                _fileTokens[fileToken] = fileId;
                return "99|x|" + fileToken + "|Upload the file";
            }
        }

        /// <summary>FTP log-in: only the one configured user and password.</summary>
        private class FtpMembership : IMembershipProvider
        {
            private readonly string _user;
            private readonly string _password;

            public FtpMembership(string user, string password)
            {
                _user = user;
                _password = password;
            }

            public Task<MemberValidationResult> ValidateUserAsync(string username, string password)
            {
                if (username == _user && password == _password)
                {
                    var identity = new ClaimsIdentity(new[] { new Claim(ClaimTypes.Name, username) }, "hero-stub");
                    return Task.FromResult(new MemberValidationResult(MemberValidationStatus.AuthenticatedUser, new ClaimsPrincipal(identity)));
                }
                return Task.FromResult(new MemberValidationResult(MemberValidationStatus.InvalidLogin));
            }
        }
    }
}
