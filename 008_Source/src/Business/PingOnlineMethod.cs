namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>How a data source checks that its server can be reached.</summary>
    public enum PingOnlineMethod
    {
        None,
        Disabled = None,
        Ping,
        AlwaysOnline
    }
}
