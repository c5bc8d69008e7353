/*
 * Gives callers of IPrivateConnectionService access to the private connection store held by
 * RemoteDesktopManager.Managers.PrivateConnectionManager. Every property and method forwards
 * straight to that manager and returns its result unchanged. The class has no fields, so all
 * state, including the connection arrays and status flags, lives in the manager and is read afresh
 * on each access. Refresh and SaveConnectionContent return nothing, and ServiceName is a fixed
 * identifier string.
 */
namespace Daldevel.RemoteDesktopManager.Services
{
    public class PrivateConnectionService : IPrivateConnectionService
    {
        /// <summary>
        /// The manager's array is returned as it comes; nothing is copied or filtered in this
        /// class, and the same holds for the other array properties below.
        /// </summary>
        public Business.Connection[] Connections
        {
            get
            {
                return RemoteDesktopManager.Managers.PrivateConnectionManager.Connections;
            }
        }

        public Business.Connection[] ConnectionsCache
        {
            get
            {
                return RemoteDesktopManager.Managers.PrivateConnectionManager.ConnectionsCache;
            }
        }

        public Business.Connection[] ConnectionWithSubConnections
        {
            get
            {
                return RemoteDesktopManager.Managers.PrivateConnectionManager.ConnectionWithSubConnections;
            }
        }

        public Business.Connection[] CredentialsAndCredentialDataEntries
        {
            get
            {
                return RemoteDesktopManager.Managers.PrivateConnectionManager.CredentialsAndCredentialDataEntries;
            }
        }

        public int EntryCount
        {
            get
            {
                return RemoteDesktopManager.Managers.PrivateConnectionManager.EntryCount;
            }
        }

        /// <summary>
        /// IsCurrent, IsReadOnly, IsReady and IsSupported are evaluated by the manager on each
        /// read, so a value a caller keeps can differ from a later read after the manager's state
        /// changes.
        /// </summary>
        public bool IsCurrent
        {
            get
            {
                return RemoteDesktopManager.Managers.PrivateConnectionManager.IsCurrent;
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return RemoteDesktopManager.Managers.PrivateConnectionManager.IsReadOnly;
            }
        }

        public bool IsReady
        {
            get
            {
                return RemoteDesktopManager.Managers.PrivateConnectionManager.IsReady;
            }
        }

        public bool IsSupported
        {
            get
            {
                return RemoteDesktopManager.Managers.PrivateConnectionManager.IsSupported;
            }
        }

        public string ServiceName
        {
            get
            {
                return "PrivateConnectionService";
            }
        }

        public Business.Connection[] ConnectionsNoMultiGroup()
        {
            return RemoteDesktopManager.Managers.PrivateConnectionManager.ConnectionsNoMultiGroup();
        }

        public Business.Connection FindConnection(string connectionId)
        {
            return RemoteDesktopManager.Managers.PrivateConnectionManager.FindConnection(connectionId);
        }

        /// <summary>
        /// The default of true applies only to callers of this class; the value is always passed
        /// explicitly, so any default the manager declares is never used from here.
        /// </summary>
        public Business.Connection FindConnectionGroup(string groupName, bool allowNull=true)
        {
            return RemoteDesktopManager.Managers.PrivateConnectionManager.FindConnectionGroup(groupName, allowNull);
        }

        public Business.Connection[] FindConnectionGroups(string groupName)
        {
            return RemoteDesktopManager.Managers.PrivateConnectionManager.FindConnectionGroups(groupName);
        }

        /// <summary>
        /// checkGlobalAvailability has no default, so each caller must choose it; it is passed on
        /// unchanged and its effect is decided in the manager.
        /// </summary>
        public string FindConnectionIDByName(string name, bool checkGlobalAvailability)
        {
            return RemoteDesktopManager.Managers.PrivateConnectionManager.FindConnectionIDByName(name, checkGlobalAvailability);
        }

        public string GetPrivateConnectionCacheID()
        {
            return RemoteDesktopManager.Managers.PrivateConnectionManager.GetPrivateConnectionCacheID();
        }

        public bool IsPrivateConnection(Business.Connection connection)
        {
            return RemoteDesktopManager.Managers.PrivateConnectionManager.IsPrivateConnection(connection);
        }

        /// <summary>
        /// Neither Refresh nor SaveConnectionContent reports a result, so callers see their effect
        /// only through the manager's later state, such as the array properties above.
        /// </summary>
        public void Refresh()
        {
            RemoteDesktopManager.Managers.PrivateConnectionManager.Refresh();
        }

        public void SaveConnectionContent(string content)
        {
            RemoteDesktopManager.Managers.PrivateConnectionManager.SaveConnectionContent(content);
        }
    }
}
