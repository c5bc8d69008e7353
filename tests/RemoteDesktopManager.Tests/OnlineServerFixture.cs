using System;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace RemoteDesktopManager.Tests
{
    // Starts the online-service stand-in on a free loopback port, with its storage in a temporary folder.
    public sealed class OnlineServerFixture : IDisposable
    {
        public const string Email = "owner@example.com";
        public const string Password = "s3cret";

        public OnlineServerFixture()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Server = new OnlineServer.OnlineServer(port, Path.Combine(Path.GetTempPath(), "rdm-online-" + Guid.NewGuid().ToString("N")), Email, Password);
            Server.Start();
        }

        public OnlineServer.OnlineServer Server { get; private set; }

        public string Url => $"http://127.0.0.1:{Server.Port}/";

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
                Server = new OnlineServer.OnlineServer(Server.Port, Server.StorageFolder, Email, Password);
                Server.Start();
            }
        }

        public void Dispose()
        {
            Server.Dispose();
        }
    }
}
