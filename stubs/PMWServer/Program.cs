// Command line for the PMW stand-in (not the real PMW server; see PMWServer.cs):
//   PMWServer --port <p> --folder <dir> --email <user> --token <token>
// Prints the base address, serves until Enter or Ctrl+C.

using System;
using System.Threading;

namespace PMWServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string port = null, folder = null, email = null, token = null;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--port": port = args[i + 1]; break;
                    case "--folder": folder = args[i + 1]; break;
                    case "--email": email = args[i + 1]; break;
                    case "--token": token = args[i + 1]; break;
                    default: return Usage("unknown option " + args[i]);
                }
            }
            if (args.Length % 2 != 0) return Usage("option without value");
            if (port == null || folder == null || email == null || token == null) return Usage("all four options are needed");
            if (!int.TryParse(port, out int p) || p <= 0 || p > 65535) return Usage("bad port " + port);

            using (var server = new PMWServer(p, folder, email, token))
            {
                try
                {
                    server.Start();
                }
                catch (Exception ex) // e.g. the port is taken
                {
                    Console.Error.WriteLine("PMWServer: cannot listen on " + server.BaseAddress + ": " + ex.Message);
                    return 1;
                }
                Console.WriteLine("PMW stand-in (not the real PMW server) listening on " + server.BaseAddress);
                Console.WriteLine("Document URL: " + server.BaseAddress + "/documents/raw  folder: " + server.Folder);
                Console.WriteLine("Press Enter or Ctrl+C to stop.");

                var done = new ManualResetEventSlim();
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; done.Set(); };
                var reader = new Thread(() =>
                {
                    // End of input (stdin closed, e.g. started in the background) does not stop it.
                    if (Console.In.ReadLine() != null) done.Set();
                }) { IsBackground = true };
                reader.Start();
                done.Wait();
            }
            return 0;
        }

        private static int Usage(string problem)
        {
            Console.Error.WriteLine("PMWServer: " + problem);
            Console.Error.WriteLine("usage: PMWServer --port <p> --folder <dir> --email <user> --token <token>");
            return 2;
        }
    }
}
