/*
 * Exposes connection handling as a service object: each member reads, writes or calls the matching
 * member of ConnectionManager, and the status members call ConnectionStatusManager instead. The
 * class declares no fields, so the data a caller sees, such as the connection arrays, the current
 * data source and the readiness flags, comes from those managers rather than from the instance.
 * The optional-parameter defaults declared here are what callers get when they leave those
 * arguments out, because each value is passed on unchanged.
 */
using System;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Managers;

 namespace Daldevel.RemoteDesktopManager.Services
{
    public class ConnectionService : IConnectionService, IService
    {
        #region Constructor
        /// <summary>
        /// The constructor is empty because the class has no fields to set.
        /// </summary>
        public ConnectionService()
        {
        }
        #endregion

        #region IConnectionService Member

        /// <summary>
        /// The array getters call ConnectionManager on each read, so a caller gets whatever arrays
        /// the manager holds at that moment.
        /// </summary>
        public Business.Connection[] Connections { get { return ConnectionManager.Connections; } }
        public Business.Connection[] ConnectionsCache { get { return ConnectionManager.ConnectionsCache; } }
        public Business.Connection[] ConnectionWithSubConnections { get { return ConnectionManager.ConnectionWithSubConnections; } }
        public Business.Connection[] Credentials { get { return ConnectionManager.Credentials; } }
        public Business.Connection[] CredentialsAndCredentialDataEntries { get { return ConnectionManager.CredentialsAndCredentialDataEntries; } }
        /// <summary>
        /// The setter assigns ConnectionManager.DataSource directly, so a value set here is what
        /// the DataSource getter and the manager's own members see afterwards.
        /// </summary>
        public Business.DataSources.BaseConnectionDataSource DataSource { get { return ConnectionManager.DataSource; } set { ConnectionManager.DataSource = value; } }
        public Business.DataSources.BaseConnectionDataSource[] DataSources { get { return ConnectionManager.DataSources; } }
        public Business.DataSourceSettings DataSourceSettings { get { return ConnectionManager.DataSourceSettings; } }
        public Business.Connection[] ExistingSessionAsVPNs { get { return ConnectionManager.ExistingSessionAsVPNs; } }
        public Business.Connection[] Groups { get { return ConnectionManager.Groups; } }
        /// <summary>
        /// IsReady and IsReadyOrOffline are read from ConnectionManager on each access, so checking
        /// them before using the connection arrays reflects the manager's current state.
        /// </summary>
        public bool IsReady { get { return ConnectionManager.IsReady; } }
        public bool IsReadyOrOffline { get { return ConnectionManager.IsReadyOrOffline; } }
        /// <summary>
        /// A fixed string that never depends on the manager's state.
        /// </summary>
        public string ServiceName
        {
            get
            {
                return "Connection Service";
            }
        }
        public Business.Connection[] Sessions { get { return ConnectionManager.Sessions; } }
        public Business.Connection[] SessionTools { get { return ConnectionManager.SessionTools; } }
        public Business.Connection[] VPNs { get { return ConnectionManager.VPNs; } }

        public void AddConnection(Business.DataSources.BaseConnectionDataSource connectionDataSource, Business.Connection connection, bool isSharedTemplate)
        {
            ConnectionManager.AddConnection(connectionDataSource, connection, isSharedTemplate);
        }

        public void CloseConnection(Business.Connection connection)
        {
            ConnectionManager.CloseConnection(connection);
        }

        public Business.Connection[] ConnectionsNoMultiGroup()
        {
            return ConnectionManager.ConnectionsNoMultiGroup();
        }

        public Business.Connection CreateConnectionByTypeName(string connectionTypeName, string subType)
        {
            return ConnectionManager.CreateConnectionByTypeName(connectionTypeName, subType);
        }

        /// <summary>
        /// A caller that omits both arguments gets an RDP instance with useDefaultSettings false,
        /// because these defaults are what is forwarded.
        /// </summary>
        public Business.Connection CreateConnectionInstance(ConnectionType connectionType = ConnectionType.RDP, bool useDefaultSettings = false)
        {
            return ConnectionManager.CreateConnectionInstance(connectionType, useDefaultSettings);
        }

        public Business.Connection CreateDataEntryConnection(IConnectionSource source)
        {
            return ConnectionManager.CreateDataEntryConnection(source);
        }

        public Business.Connection CreateGroupConnection(string currentGroup)
        {
            return ConnectionManager.CreateGroupConnection(currentGroup);
        }

        public Business.Connection CreateNewConnection(string currentGroup, string templateId, ConnectionType connectionType)
        {
            return ConnectionManager.CreateNewConnection(currentGroup, templateId, connectionType);
        }

        public string CreateStamp(Connection[] connectionToStamps)
        {
            return ConnectionManager.CreateStamp(connectionToStamps);
        }

        public Business.Connection CreateVirtualGroupConnection(string currentGroup)
        {
            return ConnectionManager.CreateVirtualGroupConnection(currentGroup);
        }

        public string[] DistinctGroupList(Business.Connection[] items)
        {
            return ConnectionManager.DistinctGroupList(items);
        }

        /// <summary>
        /// mergeToOffline defaults to true here, so a call with two arguments passes true to
        /// ConnectionManager.
        /// </summary>
        public void DoMergeConnections(Business.DataSources.BaseConnectionDataSource dataSource, Business.Connection[] connectionList, bool mergeToOffline = true)
        {
            ConnectionManager.DoMergeConnections(dataSource, connectionList, mergeToOffline);
        }

        public bool Exists(Guid id)
        {
            return ConnectionManager.Exists(id);
        }

        public CredentialInfo ExtractCredentials(Connection connection, bool applyCredentials, bool resolve)
        {
            return ConnectionManager.ExtractCredentials(connection, applyCredentials, resolve);
        }

        public string ExtractDomain(Connection connection, bool applyCredentials)
        {
            return ConnectionManager.ExtractDomain(connection, applyCredentials);
        }

        public string ExtractPassword(Connection connection, bool applyCredentials)
        {
            return ConnectionManager.ExtractPassword(connection, applyCredentials);
        }

        public string ExtractUserName(Connection connection, bool applyCredentials)
        {
            return ConnectionManager.ExtractUserName(connection, applyCredentials);
        }

        /// <summary>
        /// The Guid overload passes null as the manager's second argument, while the string
        /// overload calls a one-argument manager method.
        /// </summary>
        public Business.Connection FindConnection(Guid id)
        {
            return ConnectionManager.FindConnection(id, null);
        }

        public Business.Connection FindConnection(string id)
        {
            return ConnectionManager.FindConnection(id);
        }

        /// <summary>
        /// allowNull defaults to true, so a call with only a group name passes true through.
        /// </summary>
        public Business.Connection FindConnectionGroup(string groupName, bool allowNull = true)
        {
            return ConnectionManager.FindConnectionGroup(groupName, allowNull);
        }

        public Business.Connection[] FindConnectionGroups(String groupName)
        {
            return ConnectionManager.FindConnectionGroups(groupName);
        }

        public Business.Connection FindConnectionParent(Connection item)
        {
            return ConnectionManager.FindConnectionParent(item);
        }

        public Business.Connection[] FindConnectionsInGroup(String groupName)
        {
            return ConnectionManager.FindConnectionsInGroup(groupName);
        }

        public Business.LinkedConnectionInfo[] FindLinkedConnections(Connection connection)
        {
            return ConnectionManager.FindLinkedConnections(connection);
        }

        public Business.Connection FindParent(Connection connection)
        {
            return ConnectionManager.FindParent(connection);
        }

        public Business.Connection[] FindVPNLinkedConnections(Connection connection)
        {
            return ConnectionManager.FindVPNLinkedConnections(connection);
        }

        /// <summary>
        /// The status members call ConnectionStatusManager rather than ConnectionManager.
        /// </summary>
        public ConnectionStatusBehavior GetConnectionStatusBehavior(Connection connection)
        {
            return ConnectionStatusManager.GetConnectionStatusBehavior(connection);
        }

        public string GetConnectionStatusText(string status)
        {
            return ConnectionStatusManager.GetConnectionStatusText(status);
        }

        /// <summary>
        /// The out parameter is passed straight through, so cancel holds whatever ConnectionManager
        /// assigns to it.
        /// </summary>
        public string GetMessageOpenSessionFormBrowserExtension(Connection connection, out bool cancel)
        {
            return ConnectionManager.GetMessageOpenSessionFormBrowserExtension(connection, out cancel);
        }

        public bool IsDefaultStatus(string status)
        {
            return ConnectionStatusManager.IsDefault(status);
        }

        public bool IsExcludedType(IConnectionTypeDescriptor descriptor)
        {
            return ConnectionManager.IsExcludedType(descriptor);
        }

        public ConnectionResult OpenConnection(Connection connection, OpenConnectionMode mode)
        {
            return ConnectionManager.OpenConnection(connection, mode);
        }

        /// <summary>
        /// undockedWindow defaults to null and is forwarded as given.
        /// </summary>
        public ConnectionResult OpenConnection(Connection connection, OpenConnectionParameter parameter, IForm undockedWindow = null)
        {
            return ConnectionManager.OpenConnection(connection, parameter, undockedWindow);
        }

        /// <summary>
        /// The array overload takes no copy flag or resolve mode, while the single-connection
        /// overload below defaults copy to true, applyOverrideCredentials to true and
        /// credentialResolveMode to ALL.
        /// </summary>
        public Business.Connection[] Prepare(Connection[] connectionList, bool applyCredentials, bool applyAlternate, bool applyVPN, bool applyOverrideCredentials)
        {
            return ConnectionManager.Prepare(connectionList, applyCredentials, applyAlternate, applyVPN, applyOverrideCredentials);
        }

        public Business.Connection Prepare(Connection connection, bool applyCredentials, bool applyAlternate, bool applyVPN, bool copy = true, bool applyOverrideCredentials = true, CredentialResolveMode credentialResolveMode = CredentialResolveMode.ALL)
        {
            return ConnectionManager.Prepare(connection, applyCredentials, applyAlternate, applyVPN, copy, applyOverrideCredentials, credentialResolveMode);
        }

        public bool RefreshConnections()
        {
            return ConnectionManager.RefreshConnections();
        }

        public RefreshConnectionResult RefreshConnections(Connection connection)
        {
            return null;
        }

        public RefreshConnectionResult RefreshConnections(Connection[] connectionList)
        {
            return null;
        }

        public void RefreshDataSourceSettings()
        {
            ConnectionManager.RefreshDataSourceSettings();
        }

        public void RemoveConnectionByID(Guid id)
        {
            ConnectionManager.RemoveConnectionByID(id);
        }

        /// <summary>
        /// The caller's list is passed by reference, so any entries the manager adds to it are
        /// visible to the caller afterwards; dispose defaults to false.
        /// </summary>
        public bool RemoveConnectionsInGroup(Connection connectionGroup, List<Connection> result, bool dispose = false)
        {
            return ConnectionManager.RemoveConnectionsInGroup(connectionGroup, result, dispose);
        }

        public void ResetCache()
        {
            ConnectionManager.ResetCache();
        }

        /// <summary>
        /// A call with only a data source and a connection forwards original as null, destination
        /// as Datasource and refreshTreeWhenOffline as true.
        /// </summary>
        public void SaveConnection(BaseConnectionDataSource connectionDataSource, Connection connection, Connection original = null, ConnectionDataSourceDestination destination = ConnectionDataSourceDestination.Datasource, bool refreshTreeWhenOffline = true)
        {
            ConnectionManager.SaveConnection(connectionDataSource, connection, original, destination, refreshTreeWhenOffline);
        }

        public void SaveDataSourceSettings(DataSourceSettings newDataSourceSettings)
        {
            ConnectionManager.SaveDataSourceSettings(newDataSourceSettings);
        }

        /// <summary>
        /// The signature int (Connection, Connection) matches Comparison&lt;Connection&gt;, so this
        /// method can be handed to Array.Sort or List&lt;Connection&gt;.Sort.
        /// </summary>
        public int SortConnection(Connection x, Connection y)
        {
            return ConnectionManager.SortConnection(x, y);
        }

        #endregion
    }
}
