// Stands in for the team server: starts its web API on 127.0.0.1.
using System;
using System.Threading;

namespace TeamServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: TeamServer.exe <port> [user] [password] [--legacy] [--smtp-port <port>] [--storage <folder>]");
                Environment.Exit(2);
            }

            var storage = Array.IndexOf(args, "--storage");
            var server = new TeamServer(int.Parse(args[0]), args.Length > 1 ? args[1] : "admin", args.Length > 2 ? args[2] : "admin", storage > 0 && storage + 1 < args.Length ? args[storage + 1] : null);
            server.PublishPublicKey = Array.IndexOf(args, "--legacy") < 0;
            var smtpPort = Array.IndexOf(args, "--smtp-port");
            if (smtpPort > 0 && smtpPort + 1 < args.Length)
            {
                server.SmtpPort = int.Parse(args[smtpPort + 1]);
            }
            server.Start();
            Console.WriteLine($"Team server API on http://127.0.0.1:{args[0]}/");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
