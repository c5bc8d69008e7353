// Stands in for the Android host's Android.Net.ConnectivityType: the kinds of network connection.
namespace Android.Net
{
    public enum ConnectivityType
    {
        Dummy = 8,
        Ethernet = 9,
        Mobile = 0,
        MobileDun = 4,
        MobileHipri = 5,
        MobileMms = 2,
        MobileSupl = 3,
        Wifi = 1,
    }
}
