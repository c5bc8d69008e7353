using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace RemoteDesktopManager.Tests
{
    /// <summary>
    /// inetutils-telnetd on a free loopback port, started per connection by systemd-socket-activate in inetd mode;
    /// it logs in through /bin/login, with the SSH fixture's local test user.
    /// </summary>
    public sealed class TelnetServer : IDisposable
    {
        readonly Process activator;

        public TelnetServer()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            activator = Process.Start(new ProcessStartInfo("systemd-socket-activate",
                "--inetd -a -l 127.0.0.1:" + Port + " /usr/sbin/telnetd -h")
            {
                UseShellExecute = false,
                RedirectStandardError = true,
            });
            // drained on a thread of its own, not the thread pool's, which the app's availability check needs
            new Thread(() => activator.StandardError.ReadToEnd()) { IsBackground = true }.Start();
            for (int i = 0; i < 100; i++)
            {
                var probe = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                try
                {
                    probe.Bind(new IPEndPoint(IPAddress.Loopback, Port));
                    probe.Close();
                    Thread.Sleep(50);
                }
                catch (SocketException)
                {
                    probe.Close();
                    break;
                }
            }
        }

        public int Port { get; }

        public void Dispose()
        {
            if (!activator.HasExited)
            {
                activator.Kill();
                activator.WaitForExit();
            }
        }
    }
}
