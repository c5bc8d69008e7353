namespace Daldevel.RemoteDesktopManager
{
    public enum TeamViewerManagerDatabaseType
    {
        MYSQL
    }
}
