namespace Daldevel.RemoteDesktopManager
{
    public enum AutoUpdateType
    {
        STABLE
    }
}
