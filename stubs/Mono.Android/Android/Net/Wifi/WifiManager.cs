// Stands in for the Android host's Android.Net.Wifi.WifiManager: the Wi-Fi state of this machine, which has none.
namespace Android.Net.Wifi
{
    public class WifiManager : Java.Lang.Object
    {
        public virtual WifiInfo ConnectionInfo => new WifiInfo();
    }
}
