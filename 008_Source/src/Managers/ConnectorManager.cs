using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Finds the connector that opens an entry type.
    /// </summary>
    public static class ConnectorManager
    {
        public static IConnector GetConnector(ConnectionType connectionType, string connectionSubType)
        {
            return ConnectionTypeManager.GetConnectionTypeDescriptor(connectionType, connectionSubType)?.CreateConnector(null, OpenConnectionMode.Default);
        }
    }
}
