/*
 * Exposes connection-type behaviour as a service by forwarding every member except ServiceName,
 * with no added logic, to the matching ConnectionTypeManager member. Most queries come in two
 * shapes. One reads the type from an existing Connection, and the other takes a ConnectionType
 * plus a sub-type string. Members marked override fill the slots of BaseConnectionTypeService, and
 * the rest fill IConnectionTypeService. The class holds no state of its own, so any validation or
 * null handling is the manager's, and the calls need no particular order.
 */
using System;
using System.Security;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.ConnectionTypes;
using Daldevel.RemoteDesktopManager.Managers;
using RemoteDesktopManager.AddOn;

namespace Daldevel.RemoteDesktopManager.Services
{
    public class ConnectionTypeService : BaseConnectionTypeService<ConnectionType, ConnectionTypeDescriptor>, IConnectionTypeService
    {
        /// <summary>
        /// Read from the manager on each get, so callers see whatever descriptor set the manager
        /// currently holds.
        /// </summary>
        public override IConnectionTypeDescriptor[] Descriptors { get { return ConnectionTypeManager.Descriptors; } }
        /// <summary>
        /// Fixed display name for the service, and the only member here not taken from the manager.
        /// </summary>
        public override string ServiceName { get { return "Connection Type Service"; } }

        /// <summary>
        /// Returns nothing, so whatever the manager does after a connection is opened is not
        /// reported back to the caller.
        /// </summary>
        public void AfterConnect(Connection connection)
        {
            ConnectionTypeManager.AfterConnect(connection);
        }

        /// <summary>
        /// Whatever override object the manager builds for the type and sub-type pair reaches the
        /// caller unchanged, including null if the manager yields one.
        /// </summary>
        public BaseConnectionOverride CreateConnectionOverride(ConnectionType connectionType, string connectionSubType)
        {
            return ConnectionTypeManager.CreateConnectionOverride(connectionType, connectionSubType);
        }

        /// <summary>
        /// Finds the descriptor from an existing Connection, while the overload below takes the
        /// type and sub-type directly and is the one that fills the base class slot.
        /// </summary>
        public ConnectionTypeDescriptor Find(Connection connection)
        {
            return ConnectionTypeManager.Find(connection);
        }

        public override ConnectionTypeDescriptor Find(ConnectionType connectionType, string connectionSubType)
        {
            return ConnectionTypeManager.Find(connectionType, connectionSubType);
        }

        public ConnectionRootType GetConnectionRootType(Connection connection)
        {
            return ConnectionTypeManager.GetConnectionRootType(connection);
        }

        public string GetDefaultOS(ConnectionType connectionType, string connectionSubType)
        {
            return ConnectionTypeManager.GetDefaultOS(connectionType, connectionSubType);
        }

        /// <summary>
        /// Returns the manager's default port for the connection's type, which may differ from the
        /// port stored on the connection that GetHostPort returns.
        /// </summary>
        public int GetDefaultPort(Connection connection)
        {
            return ConnectionTypeManager.GetDefaultPort(connection);
        }

        public override string GetHost(Connection connection)
        {
            return ConnectionTypeManager.GetHost(connection);
        }

        /// <summary>
        /// As with any C# override, the default value of resolving used at a call site depends on
        /// the static type of the reference, so calls through the base type take the base
        /// declaration's default.
        /// </summary>
        public override string GetHostDomain(Connection connection, bool resolving = true)
        {
            return ConnectionTypeManager.GetHostDomain(connection, resolving);
        }

        public override string GetHostExtended(Connection connection)
        {
            return ConnectionTypeManager.GetHostExtended(connection);
        }

        public override string GetHostFull(Connection connection)
        {
            return ConnectionTypeManager.GetHostFull(connection);
        }

        public bool GetHostHasPromptForCredentials(Connection connection)
        {
            return ConnectionTypeManager.GetHostHasPromptForCredentials(connection);
        }

        /// <summary>
        /// Reads the password with the same resolving flag and the same default-value rule as
        /// GetHostDomain above.
        /// </summary>
        public override string GetHostPassword(Connection connection, bool resolving = true)
        {
            return ConnectionTypeManager.GetHostPassword(connection, resolving);
        }

        public override int GetHostPort(Connection connection)
        {
            return ConnectionTypeManager.GetHostPort(connection);
        }

        public override string GetHostUserName(Connection connection, bool resolving = true)
        {
            return ConnectionTypeManager.GetHostUserName(connection, resolving);
        }

        /// <summary>
        /// Pairs with SetHostWithPort below, which takes the combined host and port as one string.
        /// </summary>
        public override string GetHostWithPort(Connection connection)
        {
            return ConnectionTypeManager.GetHostWithPort(connection);
        }

        public string GetParameterValue(Connection connection)
        {
            return ConnectionTypeManager.GetParameterValue(connection);
        }

        public string GetTypeID(Connection connection)
        {
            return ConnectionTypeManager.GetTypeID(connection);
        }

        /// <summary>
        /// Same ID lookup as above, but usable when only the type and sub-type are known and no
        /// Connection exists.
        /// </summary>
        public string GetTypeID(ConnectionType connectionType, string connectionSubType)
        {
            return ConnectionTypeManager.GetTypeID(connectionType, connectionSubType);
        }

        public override string GetTypeName(Connection connection)
        {
            return ConnectionTypeManager.GetTypeName(connection);
        }

        public bool IsSupported(Connection connection)
        {
            return ConnectionTypeManager.IsSupported(connection);
        }

        public bool IsSupported(ConnectionType type, string subType)
        {
            return ConnectionTypeManager.IsSupported(type, subType);
        }

        public override void SetHost(Connection connection, string host)
        {
            ConnectionTypeManager.SetHost(connection, host);
        }

        public override void SetHostDomain(Connection connection, string domain)
        {
            ConnectionTypeManager.SetHostDomain(connection, domain);
        }

        public override void SetHostFull(Connection connection, string host)
        {
            ConnectionTypeManager.SetHostFull(connection, host);
        }

        /// <summary>
        /// Both SetHostPassword overloads return the manager's bool, so the caller learns whether
        /// the password was applied.
        /// </summary>
        public override bool SetHostPassword(Connection connection, string password)
        {
            return ConnectionTypeManager.SetHostPassword(connection, password);
        }

        /// <summary>
        /// SecureString overload, for callers that keep the password out of a plain string.
        /// </summary>
        public override bool SetHostPassword(Connection connection, SecureString password)
        {
            return ConnectionTypeManager.SetHostPassword(connection, password);
        }

        public override void SetHostPort(Connection connection, int port)
        {
            ConnectionTypeManager.SetHostPort(connection, port);
        }

        public override void SetHostUserName(Connection connection, string userName)
        {
            ConnectionTypeManager.SetHostUserName(connection, userName);
        }

        public override void SetHostWithPort(Connection connection, string host)
        {
            ConnectionTypeManager.SetHostWithPort(connection, host);
        }

        public string GetHostUrl(Connection connection)
        {
            return ConnectionTypeManager.GetHostUrl(connection);
        }

        public string GetHostUrlMain(Connection connection)
        {
            return ConnectionTypeManager.GetHostUrlMain(connection);
        }

        public void SetHostUrl(Connection connection, string url)
        {
            ConnectionTypeManager.SetHostUrl(connection, url);
        }

        public bool SupportBatchEdit(ConnectionType connectionType, string connectionSubType)
        {
            return ConnectionTypeManager.SupportBatchEdit(connectionType, connectionSubType);
        }

        public bool SupportConnectionString(Connection connection)
        {
            return ConnectionTypeManager.SupportConnectionString(connection);
        }

        public bool SupportConsole(ConnectionType connectionType, string connectionSubType)
        {
            return ConnectionTypeManager.SupportConsole(connectionType, connectionSubType);
        }

        public bool SupportDualMonitor(ConnectionType connectionType, string connectionSubType)
        {
            return ConnectionTypeManager.SupportDualMonitor(connectionType, connectionSubType);
        }

        public bool SupportEmbedded(Connection connection)
        {
            return ConnectionTypeManager.SupportEmbedded(connection);
        }

        /// <summary>
        /// subMode is passed through as a plain int and is interpreted only by the manager.
        /// </summary>
        public bool SupportEmbedded(ConnectionType connectionType, string connectionSubType, int subMode)
        {
            return ConnectionTypeManager.SupportEmbedded(connectionType, connectionSubType, subMode);
        }

        public bool SupportExternal(Connection connection)
        {
            return ConnectionTypeManager.SupportExternal(connection);
        }

        public bool SupportExternal(ConnectionType connectionType, string connectionSubType, int subMode)
        {
            return ConnectionTypeManager.SupportExternal(connectionType, connectionSubType, subMode);
        }

        public bool SupportFullScreen(ConnectionType connectionType, string connectionSubType)
        {
            return ConnectionTypeManager.SupportFullScreen(connectionType, connectionSubType);
        }

        /// <summary>
        /// Answers with a ConnectionLogCloseMode rather than a bool, and the external variant below
        /// does the same.
        /// </summary>
        public ConnectionLogCloseMode SupportLogCloseEmbedded(ConnectionType connectionType, string connectionSubType)
        {
            return ConnectionTypeManager.SupportLogCloseEmbedded(connectionType, connectionSubType);
        }

        public ConnectionLogCloseMode SupportLogCloseExternal(ConnectionType connectionType, string connectionSubType)
        {
            return ConnectionTypeManager.SupportLogCloseExternal(connectionType, connectionSubType);
        }

        public bool SupportLogOff(ConnectionType connectionType, string connectionSubType)
        {
            return ConnectionTypeManager.SupportLogOff(connectionType, connectionSubType);
        }

        public bool SupportNoConsole(ConnectionType connectionType, string connectionSubType)
        {
            return ConnectionTypeManager.SupportNoConsole(connectionType, connectionSubType);
        }

        /// <summary>
        /// Array overload that gives one answer for a whole set of connections.
        /// </summary>
        public bool SupportNoCredentialLogon(Connection[] connections)
        {
            return ConnectionTypeManager.SupportNoCredentialLogon(connections);
        }

        public bool SupportNoCredentialLogon(ConnectionType connectionType, string connectionSubType)
        {
            return ConnectionTypeManager.SupportNoCredentialLogon(connectionType, connectionSubType);
        }

        public bool SupportOpen(ConnectionType connectionType, string connectionSubType)
        {
            return ConnectionTypeManager.SupportOpen(connectionType, connectionSubType);
        }

        public bool SupportReconnectEmbedded(ConnectionType connectionType, string connectionSubType)
        {
            return ConnectionTypeManager.SupportReconnectEmbedded(connectionType, connectionSubType);
        }

        public bool SupportUserSettings(ConnectionType connectionType, string connectionSubType)
        {
            return ConnectionTypeManager.SupportUserSettings(connectionType, connectionSubType);
        }
    }
}
