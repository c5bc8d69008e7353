namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The network speed a remote desktop connection tunes its experience for.
    /// </summary>
    public enum RDPNetworkConnectionType
    {
        AutoDetect,
        Modem,
        LowSpeedBroadband,
        Satellite,
        HighSpeedBroadband,
        WAN,
        LAN
    }
}
