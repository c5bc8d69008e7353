/*
 * Exposes connection-override operations as a service by forwarding to the static OverrideManager.
 * Some names differ from the manager's. AddConnectionOverride calls SetConnectionOverride,
 * EditConnectionOverride calls ConfigOverride, and ConnectionLocalOverrideEnabled reads
 * CanEditLocalOverride. The class holds no fields, so all state lives in OverrideManager.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services
{
    public class ConnectionOverrideService : IConnectionOverrideService
    {
        #region Properties

        public bool ConnectionLocalOverrideEnabled
        {
            get
            {
                return OverrideManager.CanEditLocalOverride;
            }
        }

        public bool ConnectionUserOverrideEnabled
        {
            get
            {
                return OverrideManager.IsConnectionUserOverrideSupported;
            }
        }

        /// <summary>
        /// Both get and set go to OverrideManager.LocalOverrideString, so a value written through
        /// one instance is seen through any other.
        /// </summary>
        public string ConnectionUserOverridesSaverString
        {
            get
            {
                return OverrideManager.LocalOverrideString;
            }
            set
            {
                OverrideManager.LocalOverrideString = value;
            }
        }

        public string ServiceName
        {
            get
            {
                return "Connection Override Service";
            }
        }
        #endregion

        #region Methods

        public void AddConnectionOverride(Connection connection, BaseConnectionOverride connectionOverride, OverrideMode overrideMode)
        {
            OverrideManager.SetConnectionOverride(connection, connectionOverride, overrideMode);
        }

        /// <summary>
        /// applyCredentials defaults to true, so callers must pass false to apply an override
        /// without its credentials.
        /// </summary>
        public void ApplyOverride(Connection connection, OverrideMode mode, bool applyCredentials = true)
        {
            OverrideManager.ApplyConnectionOverride(connection, mode, applyCredentials);
        }

        public void EditConnectionOverride(Connection currentConnection, OverrideMode overrideMode)
        {
            OverrideManager.ConfigOverride(currentConnection, overrideMode);
        }

        public BaseConnectionOverride GetConnectionOverride(Connection connection, OverrideMode mode)
        {
            return OverrideManager.GetConnectionOverride(connection, mode);
        }

        public ConnectionSettingOverrideMode GetOverrideMode(Connection connection)
        {
            return OverrideManager.GetConnectionOverrideMode(connection);
        }

        /// <summary>
        /// mode defaults to OverrideMode.Combine here and in HasOverride when callers omit it.
        /// </summary>
        public bool HasCredentialsOverride(Connection connection, OverrideMode mode = OverrideMode.Combine)
        {
			return OverrideManager.ConnectionOverrideHasCredential(connection, mode);
        }

        public bool HasOverride(Connection connection, OverrideMode mode = OverrideMode.Combine)
        {
            return OverrideManager.HasConnectionOverride(connection, mode);
        }

		#endregion
	}
}
