namespace Daldevel.RemoteDesktopManager
{
    public enum DataSourceLocation
    {
        APPLICATION_DIRECTORY
    }
}
