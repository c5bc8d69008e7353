using Daldevel.RemoteDesktopManager.Services;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The protocols of the entries this application can reach.
    /// </summary>
    public static class Macros
    {
        public static class Protocol
        {
            /// <summary>
            /// Whether an entry of this type opens on this platform.
            /// </summary>
            public static bool IsConnectionSupported(ConnectionType connectionType, string connectionSubType)
            {
                var descriptor = ConnectionTypeManager.Find(connectionType, connectionSubType);
                return descriptor != null && SupportManager.IsSupported(descriptor);
            }
        }
    }
}
