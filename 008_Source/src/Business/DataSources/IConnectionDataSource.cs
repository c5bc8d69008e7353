namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public interface IConnectionDataSource
    {
        string Name { get; }

        System.Guid ID { get; }

        Connection[] GetConnections();

        bool? SaveConnection(Connection connection);

        bool DeleteConnection(Connection connection);
    }
}
