// Stands in for the Android host's Java.Net.SocketAddress: the address of a socket.
namespace Java.Net
{
    public abstract class SocketAddress : Java.Lang.Object
    {
    }
}
