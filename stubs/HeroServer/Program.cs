// Command line for the Hero stand-in server (see HeroServer.cs): not the real server.
//   HeroServer --http <port> --ftp <port> --folder <dir> --user <id> --password <pw>
//              [--busy N] [--busy-minutes M] [--ftp-user U] [--ftp-password P]

using System;
using System.Collections.Generic;
using System.Threading;

namespace HeroServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Environment.ExitCode = Run(args);
        }

        private static int Run(string[] args)
        {
            var options = new Dictionary<string, string>();
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (!args[i].StartsWith("--")) return Usage("unexpected " + args[i]);
                options[args[i].Substring(2)] = args[i + 1];
            }
            if (args.Length % 2 != 0) return Usage("missing value for " + args[args.Length - 1]);
            foreach (string name in new[] { "http", "ftp", "folder", "user", "password" })
            {
                if (!options.ContainsKey(name)) return Usage("missing --" + name);
            }

            HeroServer server;
            try
            {
                server = new HeroServer(int.Parse(options["http"]), int.Parse(options["ftp"]), options["folder"],
                    options["user"], options["password"]);
                string value;
                if (options.TryGetValue("busy", out value)) server.BusyRequests = int.Parse(value);
                if (options.TryGetValue("busy-minutes", out value)) server.BusyMinutes = int.Parse(value);
                if (options.TryGetValue("ftp-user", out value)) server.FtpUser = value;
                if (options.TryGetValue("ftp-password", out value)) server.FtpPassword = value;
            }
            catch (FormatException ex)
            {
                return Usage(ex.Message);
            }

            server.Start();
            Console.WriteLine("Hero stand-in server (not the real Hero server) is running.");
            Console.WriteLine("  session tokens: " + server.TokenRequestUrl);
            Console.WriteLine("  file tokens:    " + server.UploadRequestUrl);
            Console.WriteLine("  FTP uploads:    " + server.FtpUploadBase + "/<file token>  (files land in " + server.UploadFolder + ")");
            Console.WriteLine("Press Enter or Ctrl+C to stop.");

            var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
            var reader = new Thread(() =>
            {
                // End of input (no console, e.g. started in the background) does not stop the server.
                if (Console.ReadLine() != null) stop.Set();
            });
            reader.IsBackground = true;
            reader.Start();

            stop.Wait();
            server.Stop();
            return 0;
        }

        private static int Usage(string problem)
        {
            Console.Error.WriteLine(problem);
            Console.Error.WriteLine("usage: HeroServer --http <port> --ftp <port> --folder <dir> --user <id> --password <pw>");
            Console.Error.WriteLine("                  [--busy N] [--busy-minutes M] [--ftp-user U] [--ftp-password P]");
            return 2;
        }
    }
}
