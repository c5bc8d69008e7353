// Stands in for the online service: starts its web API and online drive on 127.0.0.1.
using System;
using System.Threading;

namespace OnlineServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: OnlineServer.exe <port> <storage folder> [e-mail] [password]");
                Environment.Exit(2);
            }

            var server = new OnlineServer(int.Parse(args[0]), args[1], args.Length > 2 ? args[2] : "owner@example.com", args.Length > 3 ? args[3] : "owner");
            server.Start();
            Console.WriteLine($"Online service on http://127.0.0.1:{args[0]}/");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
