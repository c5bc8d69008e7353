namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// An activity-log entry: an entry's credentials were sent to a plugin.
    /// </summary>
    public class LogCredentialsSentToPluginInfo : LogConnectionInfo
    {
    }
}
