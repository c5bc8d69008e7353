using System;
using System.Net;
using System.Net.Sockets;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Local ports for the application's own listeners.
    /// </summary>
    public static class PortManager
    {
        private static readonly Random random = new Random();

        /// <summary>
        /// A port between <paramref name="minimum"/> and <paramref name="maximum"/> that no TCP (and, asked, no UDP)
        /// socket of this machine uses; with <paramref name="retry"/> other ports are tried until one is free, else 0.
        /// </summary>
        public static int RandomPort(int minimum, int maximum, bool tcp, bool udp, bool retry)
        {
            for (int attempt = 0; attempt < (retry ? 100 : 1); attempt++)
            {
                int port;
                lock (random)
                {
                    port = random.Next(minimum, maximum + 1);
                }

                if ((!tcp || IsFree(port, SocketType.Stream, ProtocolType.Tcp)) && (!udp || IsFree(port, SocketType.Dgram, ProtocolType.Udp)))
                {
                    return port;
                }
            }

            return 0;
        }

        private static bool IsFree(int port, SocketType socketType, ProtocolType protocolType)
        {
            try
            {
                using (var socket = new Socket(AddressFamily.InterNetwork, socketType, protocolType))
                {
                    socket.Bind(new IPEndPoint(IPAddress.Loopback, port));
                    return true;
                }
            }
            catch (SocketException)
            {
                return false;
            }
        }
    }
}
