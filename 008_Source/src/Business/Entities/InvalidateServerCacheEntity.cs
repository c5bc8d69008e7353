namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    public class InvalidateServerCacheEntity
    {
        public ServerCacheElement ElementToInvalidate { get; set; }
    }
}
