namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>An activity-log entry about an entry whose permissions changed.</summary>
    public class LogConnectionPermissionsChangedInfo : LogConnectionInfo
    {
    }
}
