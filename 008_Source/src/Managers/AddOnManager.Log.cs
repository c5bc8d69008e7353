using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class AddOnManager
    {
        /// <summary>
        /// How the closing of an add-on entry's process is logged: as its entry type says.
        /// </summary>
        public static ConnectionLogCloseMode GetAddOnCloseProcessMode(ConnectionType connectionType, string connectionSubType)
        {
            return ConnectionTypeManager.GetModeSendCloseActionLogAudit(connectionType, connectionSubType);
        }

        /// <summary>
        /// How an add-on entry logs its own closing: as its entry type says.
        /// </summary>
        public static ConnectionLogCloseMode GetAddOnCustomLogProcessMode(ConnectionType connectionType, string connectionSubType)
        {
            return ConnectionTypeManager.GetModeSendCloseActionLogAudit(connectionType, connectionSubType);
        }
    }
}
