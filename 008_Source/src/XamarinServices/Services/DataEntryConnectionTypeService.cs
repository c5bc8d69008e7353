/*
 * Connects data-entry types to the app through IDataEntryConnectionTypeService, forwarding each
 * call to DataEntryConnectionTypeManager. It overrides Find and the host, domain, user name,
 * password, port and host-with-port readers of BaseConnectionTypeService, so calls made through
 * the base type reach the data-entry manager. It adds creation of entries from templates and a set
 * of Touch methods that pass copy, view, typing-macro and login actions to the manager together
 * with their prompt text. No state is kept here.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.ConnectionTypes;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services
{
    public class DataEntryConnectionTypeService : BaseConnectionTypeService<DataEntryConnectionType, DataEntryConnectionTypeDescriptor>, IDataEntryConnectionTypeService
    {
        public override IConnectionTypeDescriptor[] Descriptors { get { return DataEntryConnectionTypeManager.Descriptors; } }

        public override string ServiceName { get { return "Data Entry Connection Type Service"; } }

        /// <summary>
        /// The templates listed here are the inputs CreateConnection below expects.
        /// </summary>
        public DataEntryTemplate[] Templates { get { return DataEntryConnectionTypeManager.Templates; } }

        /// <summary>
        /// Builds a new Connection from a template. The caller picks the template, and the manager
        /// fills in the entry.
        /// </summary>
        public Connection CreateConnection(DataEntryTemplate dataEntryTemplate)
        {
            return DataEntryConnectionTypeManager.CreateConnection(dataEntryTemplate);
        }

        public override DataEntryConnectionTypeDescriptor Find(DataEntryConnectionType connectionType, string connectionSubType)
        {
            return DataEntryConnectionTypeManager.Find(connectionType, connectionSubType);
        }

        /// <summary>
        /// Maps a general display mode to the one the manager uses for data entries, with both
        /// values of the same enum.
        /// </summary>
        public ConnectionDisplayMode GetDataEntryDisplayMode(ConnectionDisplayMode displayMode)
        {
            return DataEntryConnectionTypeManager.GetDataEntryDisplayMode(displayMode);
        }

        /// <summary>
        /// Returns the manager's array of clipboard custom actions that are enabled for this entry.
        /// </summary>
        public ConnectionCustomAction[] GetEnabledClipboardCustomAction(Connection connection)
        {
            return DataEntryConnectionTypeManager.GetEnabledClipboardCustomAction(connection);
        }

        public override string GetHost(Connection connection)
        {
            return DataEntryConnectionTypeManager.GetHost(connection);
        }

        public override string GetHostDomain(Connection connection, bool resolving = true)
        {
            return DataEntryConnectionTypeManager.GetHostDomain(connection);
        }

        public override string GetHostPassword(Connection connection, bool resolving = true)
        {
            return DataEntryConnectionTypeManager.GetHostPassword(connection);
        }

        public override int GetHostPort(Connection connection)
        {
            return DataEntryConnectionTypeManager.GetHostPort(connection);
        }

        public override string GetHostUserName(Connection connection, bool resolving = true)
        {
            return DataEntryConnectionTypeManager.GetHostUserName(connection);
        }

        public override string GetHostWithPort(Connection connection)
        {
            return DataEntryConnectionTypeManager.GetHostWithPort(connection);
        }

        /// <summary>
        /// Not an override: it takes the data-entry type enum, unlike the Connection-based ID
        /// lookup of the general connection type service.
        /// </summary>
        public string GetTypeID(DataEntryConnectionType connectionType, string connectionSubType)
        {
            return DataEntryConnectionTypeManager.GetTypeID(connectionType, connectionSubType);
        }

        /// <summary>
        /// Each Touch method hands the connection and the caller's prompt to the manager. The
        /// domain, password and user-name variants also pass a description, and what the action
        /// then does is left to the manager.
        /// </summary>
        public void TouchCopyConnectionString(Connection connection, string prompt)
        {
            DataEntryConnectionTypeManager.TouchCopyConnectionString(connection, prompt);
        }

        public void TouchCopyCustomData(Connection connection, string customDataLabel)
        {
            DataEntryConnectionTypeManager.TouchCopyCustomData(connection, customDataLabel);
        }

        public void TouchCopyDomain(Connection connection, string prompt, string description)
        {
            DataEntryConnectionTypeManager.TouchCopyDomain(connection, prompt, description);
        }

        public void TouchCopyPassword(Connection connection, string prompt, string description)
        {
            DataEntryConnectionTypeManager.TouchCopyPassword(connection, prompt, description);
        }

        public void TouchCopyUserName(Connection connection, string prompt, string description)
        {
            DataEntryConnectionTypeManager.TouchCopyUserName(connection, prompt, description);
        }

        /// <summary>
        /// Takes the credential entry, the connection it was used for and the destination, and
        /// records no prompt.
        /// </summary>
        public void TouchCredentialUsed(Connection credential, Connection connection, CredentialRepositoryDestination destination)
        {
            DataEntryConnectionTypeManager.TouchCredentialUsed(credential, connection, destination);
        }

        public void TouchExecuteTypingMacro(Connection connection, string prompt)
        {
            DataEntryConnectionTypeManager.TouchExecuteTypingMacro(connection, prompt);
        }

        public void TouchLoginCredentials(Connection connection, string prompt)
        {
            DataEntryConnectionTypeManager.TouchLoginCredentials(connection, prompt);
        }

        /// <summary>
        /// Takes only the connection and fills in the prompt argument itself before calling the
        /// manager.
        /// </summary>
        public void TouchViewPassword(Connection connection)
        {
            DataEntryConnectionTypeManager.TouchViewPassword(connection, "");
        }
    }
}
