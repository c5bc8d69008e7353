namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// How a data source checks that its server answers.
    /// </summary>
    public enum PingOnlineMethod
    {
        Ping,
        None,
        Disabled = None,
        AlwaysOnline
    }
}
