namespace Daldevel.RemoteDesktopManager
{
    public enum OpenedConnectionSource
    {
        ALL
    }
}
