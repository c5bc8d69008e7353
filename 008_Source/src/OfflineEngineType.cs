namespace Daldevel.RemoteDesktopManager
{
    public enum OfflineEngineType
    {
        DALDEVEL
    }
}
