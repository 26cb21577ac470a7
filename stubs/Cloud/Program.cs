// Local stand-in for the account cloud: runs CloudServer on 127.0.0.1 until Ctrl+C.
using System;
using System.Threading;

namespace Cloud
{
    internal static class Program
    {
        /// <summary>
        /// Arguments: --port N, then any number of --account token,userId,userName,country[,avatar].
        /// </summary>
        private static int Main(string[] args)
        {
            int port = 0;
            var server = new CloudServer();
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--port" && int.TryParse(args[i + 1], out port))
                {
                    continue;
                }
                string[] account = args[i + 1].Split(',');
                if (args[i] != "--account" || account.Length < 4)
                {
                    Console.Error.WriteLine("Usage: Cloud --port N [--account token,userId,userName,country[,avatar]]...");
                    return 1;
                }
                server.AddAccount(account[0], account[1], account[2], account[3], account.Length > 4 ? account[4] : null);
            }
            if (port <= 0 || args.Length % 2 != 0)
            {
                Console.Error.WriteLine("Usage: Cloud --port N [--account token,userId,userName,country[,avatar]]...");
                return 1;
            }
            server.Start(port);
            Console.WriteLine($"Cloud stand-in listening on {server.BaseUrl}");
            using var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (_, e) => { e.Cancel = true; stop.Set(); };
            stop.Wait();
            server.Stop();
            return 0;
        }
    }
}
