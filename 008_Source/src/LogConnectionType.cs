namespace Daldevel.RemoteDesktopManager
{
    public enum LogConnectionType
    {
        ON_EXIT
    }
}
