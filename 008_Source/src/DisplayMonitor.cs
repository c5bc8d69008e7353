namespace Daldevel.RemoteDesktopManager
{
    public enum DisplayMonitor
    {
        DEFAULT,
        LOCKED
    }
}
