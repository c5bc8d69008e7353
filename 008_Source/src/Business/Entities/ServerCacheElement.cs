namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    public enum ServerCacheElement
    {
        None,
    }
}
