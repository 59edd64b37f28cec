// Stands in for the game's server: the console program that serves ServerController's RPC calls.
using System;
using System.Threading;

namespace GameServer
{
    /// <summary>
    /// Starts the server on http://localhost:7580/, the port the game calls, and runs until Ctrl+C.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            var port = Server.DefaultPort;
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
