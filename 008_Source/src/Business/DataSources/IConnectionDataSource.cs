namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public interface IConnectionDataSource
    {
        string Name { get; }

        Connection[] GetConnections();

        bool? SaveConnection(Connection connection);

        bool DeleteConnection(Connection connection);
    }
}
