// Stands in for the Android host's Android.Net.NetworkInfo: the state of a network connection.
namespace Android.Net
{
    public class NetworkInfo : Java.Lang.Object
    {
        public NetworkInfo(ConnectivityType type, bool isConnected)
        {
            Type = type;
            IsConnected = isConnected;
        }

        public ConnectivityType Type { get; }

        public bool IsConnected { get; }
    }
}
