namespace Daldevel.RemoteDesktopManager
{
    public enum SyncConnectionType
    {
        SqlServer,
        EC2
    }
}
