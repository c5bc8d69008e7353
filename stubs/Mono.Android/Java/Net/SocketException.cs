// Stands in for the Android host's Java.Net.SocketException: a socket could not be created or reached.
namespace Java.Net
{
    public class SocketException : Java.Lang.Exception
    {
        public SocketException(string message) : base(message)
        {
        }
    }
}
