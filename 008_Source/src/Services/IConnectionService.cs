namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The current data source.
    /// </summary>
    public interface IConnectionService : IService
    {
        Business.DataSources.BaseConnectionDataSource DataSource { get; }

        bool RefreshConnections();
    }
}
