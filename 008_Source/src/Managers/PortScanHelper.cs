using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The ports that an entry's host is probed on.
    /// </summary>
    public static class PortScanHelper
    {
        /// <summary>
        /// The port the entry's type listens on by default, 0 when the type has none.
        /// </summary>
        public static int GetDefaultPort(Connection connection)
        {
            var descriptor = ConnectionTypeManager.GetConnectionTypeDescriptor(connection.ConnectionType, connection.ConnectionSubType);
            return descriptor == null ? 0 : descriptor.DefaultPort;
        }
    }
}
