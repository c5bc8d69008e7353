/*
 * Maps a connection type enum and a sub type string to a name ID by forwarding to NameIDManager.
 * Six overloads cover six enum types. The compiler picks the overload from the static type of the
 * argument, so each call lands on the matching manager overload.
 */
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services
{
    public class NameIDService : INameIDService
    {
        public NameIDService()
        {
        }

        public string ServiceName { get { return TR.NameIDService; } }


        /// <summary>
        /// Every overload passes connectionSubType on unchanged. Only the type of the enum
        /// parameter differs between them.
        /// </summary>
        public string GetNameID(CredentialResolverConnectionType connectionType, string connectionSubType)
        {
            return NameIDManager.GetNameID(connectionType, connectionSubType);
        }

        public string GetNameID(GroupConnectionType connectionType, string connectionSubType)
        {
            return NameIDManager.GetNameID(connectionType, connectionSubType);
        }

        public string GetNameID(DataEntryConnectionType connectionType, string connectionSubType)
        {
            return NameIDManager.GetNameID(connectionType, connectionSubType);
        }

        public string GetNameID(ConnectionType connectionType, string connectionSubType)
        {
            return NameIDManager.GetNameID(connectionType, connectionSubType);
        }

        public string GetNameID(DocumentConnectionType connectionType, string connectionSubType)
        {
            return NameIDManager.GetNameID(connectionType, connectionSubType);
        }

        public string GetNameID(SyncConnectionType connectionType, string connectionSubType)
        {
            return NameIDManager.GetNameID(connectionType, connectionSubType);
        }
    }
}
