using System;
using System.Net;
using System.Net.Sockets;

namespace RemoteDesktopManager.Tests
{
    public sealed class TeamServerFixture : IDisposable
    {
        public TeamServerFixture()
        {
            Server = Start(true);
        }

        public TeamServer.TeamServer Server { get; }

        public static TeamServer.TeamServer Start(bool publishPublicKey)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var server = new TeamServer.TeamServer(port, "admin", "s3cret") { PublishPublicKey = publishPublicKey };
            server.Start();
            return server;
        }

        public void Dispose()
        {
            Server.Dispose();
        }
    }
}
