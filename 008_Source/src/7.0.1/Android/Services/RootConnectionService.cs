/*
 * Exposes the root connection held by RemoteDesktopManager.Managers.RootConnectionManager. This
 * covers the permission and presence flags, the RootConnection itself with a setter that writes
 * into the manager, and Clear and Save. No state lives in this class, so a value set through
 * RootConnection is seen by every other reader of the manager.
 */
namespace Daldevel.RemoteDesktopManager.Services
{
    public class RootConnectionService : IRootConnectionService
    {
        public bool CanAddInRoot
        {
            get
            {
                return RemoteDesktopManager.Managers.RootConnectionManager.CanAddInRoot;
            }
        }

        public bool CanEditRoot
        {
            get
            {
                return RemoteDesktopManager.Managers.RootConnectionManager.CanEditRoot;
            }
        }

        public bool HasCredentialRoot
        {
            get
            {
                return RemoteDesktopManager.Managers.RootConnectionManager.HasCredentialRoot;
            }
        }

        public bool HasRootConnection
        {
            get
            {
                return RemoteDesktopManager.Managers.RootConnectionManager.HasRootConnection;
            }
        }

        /// <summary>
        /// Setting this property and calling Save are separate manager calls; this class never
        /// calls one from the other.
        /// </summary>
        public Business.Connection RootConnection
        {
            get
            {
                return RemoteDesktopManager.Managers.RootConnectionManager.RootConnection;
            }

            set
            {
                RemoteDesktopManager.Managers.RootConnectionManager.RootConnection = value;
            }
        }

        public string ServiceName
        {
            get
            {
                return "RootConnectionService";
            }
        }

        /// <summary>
        /// Clear returns nothing; callers see its effect through HasRootConnection and
        /// RootConnection read afterwards from the same manager.
        /// </summary>
        public void Clear()
        {
            RemoteDesktopManager.Managers.RootConnectionManager.Clear();
        }

        public void Save(Business.Connection connection)
        {
            RemoteDesktopManager.Managers.RootConnectionManager.Save(connection);
        }
    }
}
