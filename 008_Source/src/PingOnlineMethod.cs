namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// How a data source checks that its server is reachable: a TCP connection to its port, a ping, or not at all.
    /// </summary>
    public enum PingOnlineMethod
    {
        Default,
        Ping,
        AlwaysOnline
    }
}
