namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    public class DataSourceSettingsEntity
    {
        public ConnectionInfoEntity[] Connections { get; set; }

        public string ConnectionCacheID { get; set; }

        public string IntelligentCacheID { get; set; }

        public bool IsConnectionCached { get; set; }

        public string RepositoryID { get; set; }

        public string Settings { get; set; }

        public byte[] Version { get; set; }
    }
}
