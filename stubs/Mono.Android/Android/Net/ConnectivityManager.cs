// Stands in for the Android host's Android.Net.ConnectivityManager: the active network is this machine's wired
// network, connected while any of its network interfaces is up (the loopback one included, since the servers the app
// reaches here are on this machine).
using System.Linq;
using System.Net.NetworkInformation;

namespace Android.Net
{
    public class ConnectivityManager : Java.Lang.Object
    {
        public virtual NetworkInfo ActiveNetworkInfo
        {
            get
            {
                bool up = NetworkInterface.GetAllNetworkInterfaces().Any(i => i.OperationalStatus == OperationalStatus.Up || i.NetworkInterfaceType == NetworkInterfaceType.Loopback);
                return up ? new NetworkInfo(ConnectivityType.Ethernet, true) : null;
            }
        }
    }
}
