namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    public class DataOptionsEntity
    {
        public string ConnectionCacheID { get; set; }
        public byte[] Version { get; set; }
        public string RepositoryID { get; set; }
    }
}
