// Stands in for a TeamPass password server: starts the API on 127.0.0.1.
using System;
using System.Threading;

namespace TeamPass
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: TeamPass.exe <port> [apikey]");
                Environment.Exit(2);
            }

            var server = new TeamPassServer(int.Parse(args[0]), args.Length > 1 ? args[1] : "teampass");
            server.Start();
            Console.WriteLine($"TeamPass API on http://127.0.0.1:{args[0]}/");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
