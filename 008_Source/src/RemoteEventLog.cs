namespace Daldevel.RemoteDesktopManager
{
    public enum RemoteEventLog
    {
        SYSTEM
    }
}
