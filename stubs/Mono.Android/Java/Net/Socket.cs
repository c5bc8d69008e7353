// Stands in for the Android host's Java.Net.Socket: a TCP client socket of this machine.
using System;
using System.Threading.Tasks;

namespace Java.Net
{
    public class Socket : Java.Lang.Object, IDisposable
    {
        private readonly System.Net.Sockets.TcpClient client = new System.Net.Sockets.TcpClient();

        public async Task ConnectAsync(SocketAddress endpoint, int timeout)
        {
            var address = (InetSocketAddress)endpoint;
            if (address.Address == null)
            {
                throw new SocketException("Unresolved address: " + address.HostString);
            }

            Task connect = client.ConnectAsync(address.Address, address.Port);
            if (await Task.WhenAny(connect, Task.Delay(timeout)).ConfigureAwait(false) != connect)
            {
                throw new SocketException("connect timed out");
            }

            try
            {
                await connect.ConfigureAwait(false);
            }
            catch (System.Net.Sockets.SocketException e)
            {
                throw new SocketException(e.Message);
            }
        }

        public void Dispose()
        {
            client.Close();
        }
    }
}
