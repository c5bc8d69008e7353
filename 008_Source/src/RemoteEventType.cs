namespace Daldevel.RemoteDesktopManager
{
    public enum RemoteEventType
    {
        NONE
    }
}
