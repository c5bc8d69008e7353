namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The current data source.
    /// </summary>
    public interface IConnectionService : IService
    {
        Business.DataSources.BaseConnectionDataSource DataSource { get; }

        void SaveConnection(Business.DataSources.BaseConnectionDataSource connectionDataSource, Business.Connection connection, Business.Connection original = null, Business.ConnectionDataSourceDestination destination = Business.ConnectionDataSourceDestination.Datasource, bool refreshTreeWhenOffline = true);

        bool IsReady { get; }
    }
}
