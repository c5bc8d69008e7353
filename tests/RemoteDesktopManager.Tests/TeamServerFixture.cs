using System;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace RemoteDesktopManager.Tests
{
    public sealed class TeamServerFixture : IDisposable
    {
        private readonly string storage = Path.Combine(Path.GetTempPath(), "rdm-team-" + Guid.NewGuid().ToString("N"));

        public TeamServerFixture()
        {
            Server = Start(true, storage);
        }

        public TeamServer.TeamServer Server { get; private set; }

        public string Url => $"http://127.0.0.1:{Server.Port}/";

        public static TeamServer.TeamServer Start(bool publishPublicKey, string storage = null)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var server = new TeamServer.TeamServer(port, "admin", "s3cret", storage) { PublishPublicKey = publishPublicKey };
            server.Start();
            return server;
        }

        // Stops the server while the action runs, then starts it again on its port with what it keeps.
        public void WhileStopped(Action action)
        {
            Server.Dispose();
            try
            {
                action();
            }
            finally
            {
                Server = new TeamServer.TeamServer(Server.Port, "admin", "s3cret", storage);
                Server.Start();
            }
        }

        public void Dispose()
        {
            Server.Dispose();
        }
    }
}
