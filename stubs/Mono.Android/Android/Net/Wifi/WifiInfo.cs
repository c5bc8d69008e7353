// Stands in for the Android host's Android.Net.Wifi.WifiInfo: this machine has no Wi-Fi connection, so its link speed
// is unknown (-1, as on Android when not connected).
namespace Android.Net.Wifi
{
    public class WifiInfo : Java.Lang.Object
    {
        public int LinkSpeed => -1;
    }
}
