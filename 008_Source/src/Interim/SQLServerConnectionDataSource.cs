namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// The SQL Server data source (Daldevel.RemoteDesktopManager.Business/DataSourcesSQLServer/SQLServerConnectionDataSource.cs); here, the member the data-source manager reads.
    /// </summary>
    public abstract class SQLServerConnectionDataSource : BaseConnectionDataSource
    {
        public bool AllowBetaDatabaseUpgrade { get; set; }
    }
}
