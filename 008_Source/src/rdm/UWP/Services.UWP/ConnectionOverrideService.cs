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
                return ConnectionOverrideManager.ConnectionLocalOverrideEnabled;
            }
        }

        public bool ConnectionUserOverrideEnabled
        {
            get
            {
                return ConnectionOverrideManager.ConnectionUserOverrideEnabled;
            }
        }

        public string ConnectionUserOverridesSaverString
        {
            get
            {
                return string.Empty;
            }
            set
            {
                ConnectionOverrideManager.ConnectionUserOverridesSaverString = value;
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
            ConnectionOverrideManager.AddConnectionOverride(connection, connectionOverride, overrideMode);
        }

        public void ApplyOverride(Connection connection, OverrideMode mode, bool applyCredentials = true)
        {
            ConnectionOverrideManager.ApplyOverride(connection, mode, applyCredentials);
        }

        public void EditConnectionOverride(Connection currentConnection, OverrideMode overrideMode)
        {
            ConnectionOverrideManager.EditConnectionOverride(currentConnection, overrideMode);
        }

        public BaseConnectionOverride GetConnectionOverride(Connection connection, OverrideMode mode)
        {
            return ConnectionOverrideManager.GetConnectionOverride(connection, mode);
        }

        public ConnectionSettingOverrideMode GetOverrideMode(Connection connection)
        {
            return ConnectionOverrideManager.GetOverrideMode(connection);
        }

        public bool HasCredentialsOverride(Connection connection, OverrideMode mode = OverrideMode.Combine)
        {
			return ConnectionOverrideManager.HasCredentialsOverride(connection, mode);
        }

        public bool HasOverride(Connection connection, OverrideMode mode = OverrideMode.Combine)
        {
            return ConnectionOverrideManager.HasOverride(connection, mode);
        }

		#endregion
	}
}
