namespace Daldevel.RemoteDesktopManager
{
    public enum SyncConnectionType
    {
        Undefined,
        EC2,
        SqlServer
    }
}
