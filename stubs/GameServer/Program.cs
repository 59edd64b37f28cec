// Stands in for the game's server: the console program that serves ServerController's RPC calls.
using System;
using System.Threading;

namespace GameServer
{
    /// <summary>
    /// Starts the server on http://localhost:7580/ (or the port after --port) and runs until Ctrl+C.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            var port = Server.DefaultPort;
            var portIndex = Array.IndexOf(args, "--port");
            if (portIndex >= 0 && portIndex + 1 < args.Length)
                port = int.Parse(args[portIndex + 1]);

            var server = new Server();
            server.Start(port);
            Console.WriteLine("Game server stand-in listening on http://localhost:" + port + "/ (Ctrl+C stops it)");

            var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                stop.Set();
            };
            stop.Wait();
            server.Stop();
        }
    }
}
