// Stands in for the Android host's Java.Net.InetSocketAddress: a host name resolved to an IP address, and a port.
using System.Linq;
using System.Net;

namespace Java.Net
{
    public class InetSocketAddress : SocketAddress
    {
        public InetSocketAddress(string hostname, int port)
        {
            HostString = hostname;
            Port = port;
            try
            {
                Address = IPAddress.TryParse(hostname, out IPAddress ip) ? ip : Dns.GetHostAddresses(hostname).FirstOrDefault();
            }
            catch (System.Net.Sockets.SocketException)
            {
                Address = null;
            }
        }

        public IPAddress Address { get; }

        public string HostString { get; }

        public int Port { get; }
    }
}
