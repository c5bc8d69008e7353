using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Managers
{
	/// <summary>
	/// The connection manager.
	/// </summary>
	public static partial class ConnectionManager
	{
        /// <summary>
        /// Gets all session tools for the current chraracterer.
        /// </summary>
        public static Connection[] SessionTools
        {
            get
            {
                try
                {
                    return _loadedEntries.Connections.Where(t => t.ConnectionType == ConnectionType.SSHTunnel && t.AllowConnectionSharingSource).ToArray();
                }
                catch (Exception ex)
                {
                    LogManager.LogDebug(ex);
                    return new Connection[0];
                }
            }
        }

        public static int SubConnectionCount
        {
            get
            {
                return _subConnectionCount;
            }
            private set
            {
                _subConnectionCount = value;
            }
        }

        /// <summary>
        /// Gets all vpn for the current chraracterer.
        /// </summary>
        public static Connection[] VPNs
        {
            get
            {
                try
                {
                    return _loadedEntries.Connections.Where(t => t.ConnectionType == ConnectionType.VPN).ToArray();
                }
                catch (Exception ex)
                {
                    LogManager.LogDebug(ex);
                    return new Connection[0];
                }
            }
        }

        /// <summary>
        /// Determines whether the specified objects are equal.
        /// </summary>
        /// <param name="c1">The first <see cref="Connection" />  to compare.</param>
        /// <param name="c2">The second <see cref="Connection"/>  to compare.</param>
        /// <returns>
        ///   <c>true</c> if the specified objects are equal; otherwise, <c>false</c>.
        /// </returns>
        public static bool AreEquals(Connection c1, Connection c2)
        {
            if (c1 == null || c2 == null)
            {
                return false;
            }

            if (object.ReferenceEquals(c1, c2))
            {
                return true;
            }

            if (c1.DataSourceID != c2.DataSourceID || c1.ID != c2.ID)
            {
                return false;
            }

            if (c1.Groups.Length == 1 && c2.Groups.Length == 1)
            {
                // This is a very special case!
                return true;
            }

            return c1.GroupMain == c2.GroupMain;
        }

        /// <summary>
        /// Determines whether the given connection can be closed.
        /// </summary>
        /// <param name="connection">The conn.</param>
        public static bool CanCloseConnection(Connection connection)
        {
            return CanCloseConnection(new Connection[] { connection });
        }

        /// <summary>
        /// Determines whether the first of the given connections can be closed.
        /// </summary>
        /// <param name="currentConnections">The connections.</param>
        public static bool CanCloseConnection(Connection[] currentConnections)
        {
            if (currentConnections == null || currentConnections.Length < 1)
            {
                return false;
            }

            if (!OpenedConnectionManager.IsOpened(currentConnections[0]))
            {
                return currentConnections[0].ConnectionType == ConnectionType.WebBrowser;
            }

            return true;
        }

        public static bool CanCloseConnections(Connection[] currentConnections)
        {
            if (currentConnections == null || currentConnections.Length < 1)
            {
                return false;
            }

            foreach(var connection in currentConnections)
            {
                if (OpenedConnectionManager.IsOpened(connection)) return true;
            }

            return false;
        }

        /// <summary>
        /// Determines whether this instance [can edit on open] the specified conn.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <returns>
        ///   <c>true</c> if this instance [can edit on open] the specified conn; otherwise, <c>false</c>.
        /// </returns>
        public static bool CanEditOnOpen(Connection connection)
        {
            if (connection == null)
            {
                return false;
            }

            if (!SecurityManager.EnableEdit(connection))
            {
                return false;
            }

            if (TextAddOn.IsAddOn(connection))
            {
                return TextConfiguration.FromXml(connection.AddOn.Properties).EditOnOpen;
            }

            return false;
        }

        public static bool CanExecuteQuickScript(Connection[] currentConnections)
        {
            return currentConnections == null ? false : currentConnections.Length < 1 ? false : currentConnections.Any(t => t.ConnectionType == ConnectionType.SSH || t.ConnectionType == ConnectionType.Serial);
        }

        public static bool CanExecuteScript(Connection[] currentConnections)
        {
            return currentConnections == null ? false : currentConnections.Length < 1 ? false : currentConnections.Any(t =>
                   t.ConnectionType == ConnectionType.SSH
                   || t.ConnectionType == ConnectionType.RoyalTSV0
                   || t.ConnectionType == ConnectionType.RoyalTSV6
                   || t.ConnectionType == ConnectionType.Serial
                   || t.ConnectionType == ConnectionType.Telnet);
        }

        public static bool CanExecuteTerminalScript(Connection[] currentConnections)
        {
            return currentConnections == null ? false : currentConnections.Length < 1 ? false : currentConnections.Any(t => t.ConnectionType == ConnectionType.SSH || t.ConnectionType == ConnectionType.Telnet);
        }

        /// <summary>
        /// Determines whether this instance [can focus connection] the specified conn.
        /// </summary>
        /// <param name="currentConnection">The conn.</param>
        /// <returns>
        ///   <c>true</c> if this instance [can focus connection] the specified conn; otherwise, <c>false</c>.
        /// </returns>
        public static bool CanFocusConnection(Connection currentConnection)
        {
            if (currentConnection == null)
            {
                return false;
            }

            return CanFocusConnection(new Connection[] { currentConnection });
        }

        /// <summary>
        /// Determines whether the single given connection is opened and can be focused.
        /// </summary>
        /// <param name="currentConnections">The current connections.</param>
        public static bool CanFocusConnection(Connection[] currentConnections)
        {
            if (currentConnections != null && currentConnections.Length == 1 && OpenedConnectionManager.IsOpened(currentConnections[0]))
            {
                return currentConnections[0].ConnectionType != ConnectionType.Command;
            }

            return false;
        }

        /// <summary>
        /// Determines whether this instance [can logoff connections] the specified current connections.
        /// </summary>
        /// <param name="currentConnections">The current connections.</param>
        /// <returns>
        ///   <c>true</c> if this instance [can logoff connections] the specified current connections; otherwise, <c>false</c>.
        /// </returns>
        public static bool CanLogOffConnections(Connection[] currentConnections)
        {
            if (currentConnections.IsNullOrEmpty())
            {
                return false;
            }

            return currentConnections.Any(t => t.ConnectionType == ConnectionType.RemoteDesktop || t.ConnectionType == ConnectionType.RDPConfigured);
        }

        /// <summary>
        /// clone a connection.
        /// </summary>
        /// <param name="connection">The conn.</param>
        /// <param name="cloneSubConnections">if set to clone the sub connections of this node</param>
        public static Connection CloneConnection(Connection connection, bool cloneSubConnections)
        {
            if (connection == null)
            {
                return null;
            }

            return connection.Clone(cloneSubConnections);
        }

        /// <summary>
        /// Closes the given connection object!
        /// </summary>
        /// <param name="connection">The conn.</param>
        public static void CloseConnection(Connection connection)
        {
            if (connection == null)
            {
                return;
            }

            OpenedConnectionManager.Close(SessionID.FromConnection(connection));
        }

        public static Connection[] ConnectionsNoMultiGroup()
        {
            List<Connection> list = new List<Connection>();
            list.AddRange(Connections.Where(x => x.ConnectionType != ConnectionType.MultiGroup));
            return list.ToArray();
        }

        /// <summary>
        /// Initializes the connection by type.
        /// </summary>
        /// <param name="connectionTypeName">Name of the connection type.</param>
        public static Connection CreateConnectionByTypeName(string connectionTypeName, string subType)
        {
            foreach (var conn in ConnectionTypeManager.Descriptors)
            {
                if (string.Equals(conn.Name, connectionTypeName, StringComparison.CurrentCultureIgnoreCase))
                {
                    var newConn = CreateConnectionInstance(conn.ConnectionType, true);
                    newConn.ConnectionSubType = subType;
                    return newConn;
                }
            }

            foreach (var conn in GroupConnectionTypeManager.Descriptors)
            {
                if (string.Equals(conn.Name, connectionTypeName, StringComparison.CurrentCultureIgnoreCase))
                {
                    var newConn = CreateConnectionInstance(ConnectionType.Group, true);
                    newConn.GroupDetails.GroupType = conn.ConnectionType;
                    return newConn;
                }
            }

            foreach (var conn in CredentialTypeManager.Descriptors)
            {
                if (string.Equals(conn.Name, connectionTypeName, StringComparison.CurrentCultureIgnoreCase))
                {
                    var newConn = CreateConnectionInstance(ConnectionType.Credential, true);
                    newConn.Credentials.CredentialType = conn.ConnectionType;
                    return newConn;
                }
            }

            return null;
        }

        public static Connection CreateConnectionDynamicInstance(ConnectionType connectionType = ConnectionType.RDPConfigured, bool useDefaultSettings = false)
        {
            var connection = CreateConnectionInstance(connectionType, useDefaultSettings);

            connection.Security.CheckOutCommentMode = CheckOutCommentMode.Dynamic;
            connection.Security.AllowOffline = AllowOffline.Connect;

            return connection;
        }

        public static Connection CreateConnectionInstance(ConnectionType connectionType = ConnectionType.RDPConfigured, bool useDefaultSettings = false)
        {
            if (useDefaultSettings)
            {
                var connection = TemplateManager.CreateDefaultTypeTemplate(connectionType, string.Empty, true, string.Empty);
                if (connection != null)
                {
                    return connection;
                }
            }
            
            var toRet = new Connection { ConnectionType = connectionType};

            SetDefaultOptions(toRet, connectionType);

            return toRet;
        }

        /// <summary>
        /// Creates the data entry connection.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <returns></returns>
        public static Connection CreateDataEntryConnection(IConnectionSource source)
        {
            if (source == null)
            {
                return null;
            }

            return CreateNewConnection(source.CurrentGroup, string.Empty, ConnectionType.DataEntry);
        }

        public static Connection CreateGroupConnection(string currentGroup)
        {
            var conn = CreateConnectionInstance(ConnectionType.Group);
            conn.Group = currentGroup;
            if (string.IsNullOrEmpty(conn.Group))
            {
                conn.Group = currentGroup;
            }

            return conn;
        }


        public static Connection CreateNewConnection(string currentGroup, string templateId, ConnectionType connectionType)
        {
            if (!IsReady)
            {
                if (!OfflineManager.IsOffline)
                {
                    return null;
                }
            }

            Connection connection = null;
            if (templateId == string.Empty)
            {
                connection = CreateConnectionInstance(connectionType, true);
            }
            else if (templateId != null)
            {
                connection = TemplateManager.CreateFromTemplate(templateId);
            }
            else if (OptionManager.Options.Templates.Count == 0)
            {
                connection = CreateConnectionInstance(connectionType, true);
            }

            if (connection == null)
            {
                connection = TemplateManager.SelectTemplate();
                if (connection == null)
                {
                    return null;
                }
            }

            if (string.IsNullOrEmpty(connection.Group))
            {
                connection.Group = currentGroup;
            }

            TemplateManager.InitializeTemplateInstance(connection);

            return connection;
        }

        /// <summary>
        /// Creates the new data entry connection.
        /// </summary>
        /// <param name="currentGroup">The current group.</param>
        /// <returns></returns>
        public static Connection CreateNewDataEntryConnection(string currentGroup)
        {
            return CreateNewConnection(currentGroup, string.Empty, ConnectionType.DataEntry);
        }

        /// <summary>
        /// Creates the stamp string of the given connections.
        /// </summary>
        /// <param name="connectionToStamps">The connection to stamps.</param>
        /// <returns></returns>
        public static string CreateStamp(Connection[] connectionToStamps)
        {
            if (connectionToStamps.IsNullOrEmpty())
            {
                return string.Empty;
            }

            StringBuilder toRet = new StringBuilder();

            foreach (var stamp in connectionToStamps)
            {
                if (stamp.UpdateDateTime == null)
                {
                    if (stamp.CreationDateTime == null) toRet.Append(stamp.ID);
                    else toRet.Append(stamp.CreationDateTime);
                } else
                    toRet.Append(stamp.UpdateDateTime);
            }

            return toRet.ToString();
        }

        public static Connection CreateVirtualGroupConnection(string currentGroup)
        {
            var conn = CreateGroupConnection(currentGroup);
            if (conn == null)
            {
                return null;
            }

            conn.Name = FileManager.GetFileName(currentGroup);
            conn.Group = currentGroup;
            conn.GroupDetails.IsVirtual = true;
            return conn;
        }

        /// <summary>
        /// Erases the given connection from the database.
        /// </summary>
        /// <param name="connectionDataSource">The connection data source.</param>
        /// <param name="connection">The connection to erase.</param>
        public static bool DeleteConnection(BaseConnectionDataSource connectionDataSource, Connection connection, ConnectionDataSourceDestination destination = ConnectionDataSourceDestination.None)
        {
            if (OfflineManager.IsOffline)
            {
                if (!OfflineManager.AllowOfflineEdit)
                {
                    return false;
                }

                connection.UpdatedBy = SecurityManager.CurrentWindowsUserName;
                connection.UpdateDateTime = DateTime.Now;
                connection.OfflineAction = OfflineAction.Delete;

                // must add especially if deleted without check-out
                OfflineManager.AddOrUpdate(connection, connectionDataSource);
                _loadedEntries.RemoveConnection(connection);
                LogManager.LogConnectionDeleted(connection);
                connection.Dispose();
                UIService.LoadAllConnectionView(true);
                return false;
            }

            if (!IsReady) return false;

            _loadedEntries.RemoveConnection(connection);

            // Adjust based on destination
            switch (destination)
            {
                case ConnectionDataSourceDestination.None:
                    if (PrivateConnectionManager.IsCurrent) connectionDataSource = PrivateConnectionManager.PrivateDataSource;
                    break;

                case ConnectionDataSourceDestination.Private:
                    connectionDataSource = PrivateConnectionManager.PrivateDataSource;
                    break;
            }

            // This can failed because the connection source is a database view or the connection source doesn't allow modification
            if (!connectionDataSource.DeleteConnection(connection))
            {
                return false;
            }

            LogManager.LogConnectionDeleted(connection);
            connection.Dispose();

            if (!connectionDataSource.IsInBatch)
            {
                EndOperation();
            }

            BackupManager.Backup(DataSource, Connections, EntryCount);

            return true;
        }

        /// <summary>
        /// Deletes the connection short cut.
        /// </summary>
        /// <param name="connectionDataSource">The connection data source.</param>
        /// <param name="connection">The connection.</param>
        /// <returns></returns>
        public static bool DeleteConnectionShortcut(BaseConnectionDataSource connectionDataSource, Connection connection)
        {
            if (!IsReady)
            {
                if (!OfflineManager.IsOffline || !OfflineManager.AllowOfflineEdit)
                {
                    return false;
                }
            }

            _loadedEntries.RemoveConnection(connection);
            LogManager.LogConnectionShortcutDeleted(connection);
            GroupConnectionTypeManager.DeleteMultiGroups(connection, connection.GroupMain);
            SaveConnection(connectionDataSource, connection, null, ConnectionDataSourceDestination.None, true);
            connection.Dispose();

            return true;
        }

        /// <summary>
        /// Distinct groups from a set of connections.
        /// </summary>
        /// <param name="items">The items.</param>
        public static string[] DistinctGroupList(Connection[] items)
        {
            if (items.IsNullOrEmpty())
            {
                return new string[0];
            }
            return items.Where(t => t.ConnectionType == ConnectionType.Group && !t.GroupDetails.IsVirtual).Select(z => z.Group).Distinct().ToArray();
        }

        /// <summary>
        /// check if a certain connection exists.
        /// </summary>
        /// <param name="id">The id.</param>
        public static bool Exists(Guid id)
        {
            if (Connections.IsNullOrEmpty())
            {
                return false;
            }

            foreach (var conn in Connections)
            {
                if (conn.ID == id)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Extracts the connection string from a connection.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="applyCredentials">Apply values from the credential</param>
        /// <returns></returns>
        public static string ExtractConnectionString(Connection connection, bool applyCredentials)
        {
            var connectionString = ExtractDataConnectionString(connection, applyCredentials);

            if(connectionString == null)
            {
                return null;
            }

            return connectionString.ConnectionString;
        }

        /// <summary>
        /// Extract the credential of a connection.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="applyCredentials">Apply values from the credential</param>
        /// <param name="resolve">Resolve macros are done in every steps of the operation</param>
        /// <returns></returns>
        public static CredentialInfo ExtractCredentials(Connection connection, bool applyCredentials, bool resolve)
        {
            if (connection == null)
            {
                return new CredentialInfo();
            }

            if (connection.AllowPasswordVariable)
            {
                // Prevent working with variables not expanded
                connection = connection.Clone(true, true);
                connection.AllowPasswordVariable = false;
            }

            if (applyCredentials)
            {
                // Inherit from credential
                connection = SelectConnection(connection, false, true);
                if (connection == null)
                {
                    return new CredentialInfo();
                }
            }

            return ConnectionTypeManager.ExtractCredentials(connection, resolve);
        }

        /// <summary>
        /// Extracts the data connection string from a connection.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="applyCredentials">Apply values from the credential</param>
        /// <returns></returns>
        public static DataConnectionString ExtractDataConnectionString(Connection connection, bool applyCredentials)
        {
            if (connection == null)
            {
                return null;
            }

            if (applyCredentials)
            {
                connection = SelectConnection(connection, false, true);
                if (connection == null)
                {
                    return null;
                }
            }

            return ConnectionTypeManager.ExtractDataConnectionString(connection, applyCredentials);
        }

        /// <summary>
        /// Extracts the data private key from a connection.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="applyCredentials">Apply values from the credential</param>
        /// <returns></returns>
        public static DataPrivateKey ExtractDataPrivateKey(Connection connection, bool applyCredentials)
        {
            if (connection == null)
            {
                return null;
            }

            if (applyCredentials)
            {
                connection = SelectConnection(connection, false, true);
                if (connection == null)
                {
                    return null;
                }
            }

            return ConnectionTypeManager.ExtractDataPrivateKey(connection, applyCredentials);
        }

        /// <summary>
        /// Extracts the domain from a connection.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="applyCredentials">Apply values from the credential</param>
        /// <returns></returns>
        public static string ExtractDomain(Connection connection, bool applyCredentials)
        {
            if (connection == null)
            {
                return null;
            }

            if (applyCredentials)
            {
                connection = SelectConnection(connection, false, true);
                if (connection == null)
                {
                    return null;
                }
            }

            return ConnectionTypeManager.ExtractDomain(connection, applyCredentials);
        }

        /// <summary>
        /// Extracts the host name.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="applyCredentials">Apply values from the credential</param>
        /// <returns></returns>
        public static string ExtractHostName(Connection connection, bool applyCredentials)
        {
            if (connection == null)
            {
                return null;
            }

            if (applyCredentials)
            {
                connection = SelectConnection(connection, false, true);
                if (connection == null)
                {
                    return null;
                }
            }

            return VariableManager.FormatAddhoc(ConnectionTypeManager.ExtractHostName(connection), false, connection, 0);
        }

        /// <summary>
        /// Extracts the password from a connection.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="applyCredentials">Apply values from the credential</param>
        /// <returns></returns>
        public static string ExtractPassword(Connection connection, bool applyCredentials)
        {
            if (connection == null)
            {
                return null;
            }

            if (connection.AllowPasswordVariable)
            {
                // Prevent working with variables not expanded
                connection = connection.Clone(true, true);
                connection.AllowPasswordVariable = false;
            }

            if (applyCredentials)
            {
                connection = SelectConnection(connection, false, true);
                if (connection == null)
                {
                    return null;
                }
            }

            return ConnectionTypeManager.ExtractPassword(connection, applyCredentials);
        }

        /// <summary>
        /// Extracts the serial from a connection.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <returns></returns>
        public static string ExtractSerial(Connection connection)
        {
            if (connection == null)
            {
                return null;
            }

            var strSerial =  SelectSerial(connection.Name, connection.DataEntry.SoftwareSerials);

            if(string.IsNullOrEmpty(strSerial))
            {
                return null;
            }

            return strSerial;
        }

        /// <summary>
        /// Extracts the URL from a connection.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="applyCredentials">Apply values from the credential</param>
        /// <returns></returns>
        public static string ExtractUrl(Connection connection, bool applyCredentials)
        {
            if (connection == null)
            {
                return null;
            }

            if (applyCredentials)
            {
                connection = SelectConnection(connection, false, false);
                if (connection == null)
                {
                    return null;
                }
            }

            return ConnectionTypeManager.ExtractUrl(connection);
        }

        /// <summary>
        /// Extracts the name of the user.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="applyCredentials">Apply values from the credential</param>
        /// <returns></returns>
        public static string ExtractUserName(Connection connection, bool applyCredentials)
        {
            if (connection == null)
            {
                return null;
            }

            if (applyCredentials)
            {
                connection = SelectConnection(connection, false, true);
                if (connection == null)
                {
                    return null;
                }
            }

            return ConnectionTypeManager.ExtractUserName(connection, applyCredentials);
        }

        /// <summary>
        /// Finds a certain connection bye specifying its name.
        /// </summary>
        /// <param name="connectionId">connection ID in string format</param>
        /// <returns>resulting connection</returns>
        public static Connection FindConnection(string connectionId)
        {
            Guid id;
            if (!Guid.TryParse(connectionId, out id))
            {
                return null;
            }

            return FindConnection(id);
        }

        /// <summary>
        /// Finds a certain connection bye specifying its name.
        /// </summary>
        /// <param name="connectionId">connection ID</param>
        /// <param name="groupMain">The group main.</param>
        /// <returns>resulting connection</returns>
        public static Connection FindConnection(Guid connectionId, string groupMain = null)
        {
            try
            {
                foreach (Connection conn in ConnectionsCache)
                {
                    if (conn == null)
                    {
                        continue;
                    }

                    if (conn.ID == connectionId)
                    {
                        if (groupMain == null || conn.GroupMain == groupMain)
                        {
                            return conn;
                        }
                    }

                    foreach (Connection child in conn.Children)
                    {
                        if (child == null)
                        {
                            continue;
                        }

                        if (child.ID == connectionId)
                        {
                            return child;
                        }
                    }
                }

                // Search in private
                if (PrivateConnectionManager.IsSupported)
                {
                    var c = PrivateConnectionManager.FindConnection(connectionId, groupMain);
                    if (c != null)
                    {
                        return c;
                    }
                }

                // Search in auto-open linked connections
                var linkedConnections = AutoOpenManager.LinkedConnections;
                if (linkedConnections != null)
                {
                    foreach (Connection conn in linkedConnections)
                    {
                        if (conn == null)
                        {
                            continue;
                        }

                        if (conn.ID == connectionId)
                        {
                            return conn;
                        }

                        foreach (Connection child in conn.Children)
                        {
                            if (child == null)
                            {
                                continue;
                            }

                            if (child.ID == connectionId)
                            {
                                return child;
                            }
                        }
                    }
                }

                return null;
            }
            catch (NullReferenceException ex)
            {
                LogManager.LogError(ex);
                return null;
            }
        }

        /// <summary>
        /// Finds a certain connection grou bye specifying its name.
        /// </summary>
        /// <param name="groupName">Group's path</param>
        /// <returns></returns>
        public static Connection FindConnectionGroup(string groupName, bool allowNull = true)
        {
            try
            {
                if (groupName == null)
                {
                    if (allowNull)
                    {
                        return null;
                    }

                    return _virtualRootGroup ?? (_virtualRootGroup = CreateVirtualGroupConnection(null));
                }

                var group = GetCachedGroup(_cachedGroups, groupName);
                if (group != null)
                    return group;

                Dictionary<string, Connection> groupsCached;
                try
                {
                    groupsCached = GroupsCached;
                }
                catch (Exception ex)
                {
                    LogManager.LogSilentError(ex);
                    return null;
                }

                if (groupsCached.ContainsKey(groupName))
                {
                    group = groupsCached[groupName];
                }

                if (group != null)
                {
                    SetCachedGroup(_cachedGroups, groupName, group);
                    return group;
                }

                if (allowNull)
                {
                    return null;
                }

                return GetVirtualGroupConnection(groupName);
            }
            catch (NullReferenceException ex)
            {
                LogManager.LogError(ex);
                return null;
            }
        }
	}
}
