namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    /// <summary>
    /// The open steps an entry type gives: the connector that opens it and the entry it opens.
    /// </summary>
    public static class ConnectionTypeDescriptorExtensions
    {
        public static IConnector CreateConnector(this ConnectionTypeDescriptor descriptor, Connection connection, OpenConnectionMode mode)
        {
            return new HostConnector();
        }

        public static Connection TransformBeforeConnect(this ConnectionTypeDescriptor descriptor, Connection connection)
        {
            return connection;
        }
    }
}
