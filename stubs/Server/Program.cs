// Stands in for the IManager server: `dotnet run --project stubs/Server -- --port 10109`.
using System;
using System.Threading;

namespace IManager.Server
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 10109;
            int at = Array.IndexOf(args, "--port");
            if (at >= 0 && (at + 1 >= args.Length || !int.TryParse(args[at + 1], out port)))
            {
                Console.Error.WriteLine("usage: Server [--port N]");
                return 2;
            }

            using (ServerHost host = ServerHost.Start(port, log: Console.WriteLine))
            {
                Console.WriteLine($"IManager server stand-in listening on {host.Address}/ (Ctrl+C ends)");
                var ended = new ManualResetEventSlim();
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; ended.Set(); };
                ended.Wait();
            }
            return 0;
        }
    }
}
