namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// The online-drive data source (client/Business/DataSources/DaldevelOnlineDriveConnectionDataSource.cs); here, the members the data-source manager reads.
    /// </summary>
    public abstract class DaldevelOnlineDriveConnectionDataSource : BaseConnectionDataSource
    {
        public string Server { get; set; }

        public string FullFileName { get; set; }
    }
}
