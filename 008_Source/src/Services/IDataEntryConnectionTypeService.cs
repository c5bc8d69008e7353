using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The data-entry type catalogue: descriptors, templates and the logging of what is copied or used.
    /// </summary>
    public interface IDataEntryConnectionTypeService : IBaseConnectionTypeService<DataEntryConnectionType, DataEntryConnectionTypeDescriptor>
    {
        DataEntryTemplate[] Templates { get; }

        Connection CreateConnection(DataEntryTemplate dataEntryTemplate);

        ConnectionDisplayMode GetDataEntryDisplayMode(ConnectionDisplayMode displayMode);

        ConnectionCustomAction[] GetEnabledClipboardCustomAction(Connection connection);

        string GetHost(Connection connection);

        string GetHostDomain(Connection connection, bool resolving = true);

        string GetHostPassword(Connection connection, bool resolving = true);

        int GetHostPort(Connection connection);

        string GetHostUserName(Connection connection, bool resolving = true);

        string GetHostWithPort(Connection connection);

        string GetTypeID(DataEntryConnectionType connectionType, string connectionSubType);

        void TouchCopyConnectionString(Connection connection, string prompt);

        void TouchCopyCustomData(Connection connection, string customDataLabel);

        void TouchCopyDomain(Connection connection, string prompt, string description);

        void TouchCopyPassword(Connection connection, string prompt, string description);

        void TouchCopyUserName(Connection connection, string prompt, string description);

        void TouchCredentialUsed(Connection credential, Connection connection, CredentialRepositoryDestination destination);

        void TouchExecuteTypingMacro(Connection connection, string prompt);

        void TouchLoginCredentials(Connection connection, string prompt);

        void TouchViewPassword(Connection connection);
    }
}
