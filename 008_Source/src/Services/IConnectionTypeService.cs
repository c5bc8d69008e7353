using System.Security;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The session entry-type catalogue: descriptors, host and credential access, and support flags.
    /// </summary>
    public interface IConnectionTypeService : IBaseConnectionTypeService<ConnectionType, ConnectionTypeDescriptor>
    {
        void AfterConnect(Connection connection);

        BaseConnectionOverride CreateConnectionOverride(ConnectionType connectionType, string connectionSubType);

        ConnectionTypeDescriptor Find(Connection connection);

        ConnectionRootType GetConnectionRootType(Connection connection);

        string GetDefaultOS(ConnectionType connectionType, string connectionSubType);

        int GetDefaultPort(Connection connection);

        string GetHost(Connection connection);

        string GetHostDomain(Connection connection, bool resolving = true);

        string GetHostExtended(Connection connection);

        string GetHostFull(Connection connection);

        bool GetHostHasPromptForCredentials(Connection connection);

        string GetHostPassword(Connection connection, bool resolving = true);

        int GetHostPort(Connection connection);

        string GetHostUserName(Connection connection, bool resolving = true);

        string GetHostWithPort(Connection connection);

        string GetParameterValue(Connection connection);

        string GetTypeID(Connection connection);

        string GetTypeID(ConnectionType connectionType, string connectionSubType);

        string GetTypeName(Connection connection);

        bool IsSupported(Connection connection);

        bool IsSupported(ConnectionType type, string subType);

        void SetHost(Connection connection, string host);

        void SetHostDomain(Connection connection, string domain);

        void SetHostFull(Connection connection, string host);

        bool SetHostPassword(Connection connection, string password);

        bool SetHostPassword(Connection connection, SecureString password);

        void SetHostPort(Connection connection, int port);

        void SetHostUserName(Connection connection, string userName);

        void SetHostWithPort(Connection connection, string host);

        string GetHostUrl(Connection connection);

        string GetHostUrlMain(Connection connection);

        void SetHostUrl(Connection connection, string url);

        bool SupportBatchEdit(ConnectionType connectionType, string connectionSubType);

        bool SupportConnectionString(Connection connection);

        bool SupportConsole(ConnectionType connectionType, string connectionSubType);

        bool SupportDualMonitor(ConnectionType connectionType, string connectionSubType);

        bool SupportEmbedded(Connection connection);

        bool SupportEmbedded(ConnectionType connectionType, string connectionSubType, int subMode);

        bool SupportExternal(Connection connection);

        bool SupportExternal(ConnectionType connectionType, string connectionSubType, int subMode);

        bool SupportFullScreen(ConnectionType connectionType, string connectionSubType);

        ConnectionLogCloseMode SupportLogCloseEmbedded(ConnectionType connectionType, string connectionSubType);

        ConnectionLogCloseMode SupportLogCloseExternal(ConnectionType connectionType, string connectionSubType);

        bool SupportLogOff(ConnectionType connectionType, string connectionSubType);

        bool SupportNoConsole(ConnectionType connectionType, string connectionSubType);

        bool SupportNoCredentialLogon(Connection[] connections);

        bool SupportNoCredentialLogon(ConnectionType connectionType, string connectionSubType);

        bool SupportOpen(ConnectionType connectionType, string connectionSubType);

        bool SupportReconnectEmbedded(ConnectionType connectionType, string connectionSubType);

        bool SupportUserSettings(ConnectionType connectionType, string connectionSubType);
    }
}
