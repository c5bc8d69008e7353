namespace Daldevel.RemoteDesktopManager
{
    public enum ConnectionCategory
    {
        SHARED_DATA_SOURCE,
        None
    }
}
