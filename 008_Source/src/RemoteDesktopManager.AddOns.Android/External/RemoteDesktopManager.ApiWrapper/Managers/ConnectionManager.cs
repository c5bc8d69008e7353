/*
 * Provides static lookup and control helpers for the shared connection list: finding groups,
 * parents, linked entries and descriptors, preparing copies for launch, opening one or several
 * sessions, and refreshing or logging off the data source. Most lookups read ConnectionsCache, or
 * PrivateConnectionManager.ConnectionsCache for private items, and return empty arrays or null
 * rather than throwing on missing input. Prepare copies a connection and resolves VPN inheritance,
 * override and stored credentials, alternate hosts and variables before it is used. Logoff and
 * RefreshConnections share the IsInLogOffState flag, so a refresh started while logging off
 * reloads through LoadConnections(true) instead of the data source.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Forms;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class ConnectionManager
    {
		/// <summary>
		/// Returns the group entries whose GroupMain equals groupName exactly, using case-sensitive
		/// string equality; null cache entries are skipped, and a NullReferenceException is logged
		/// and turned into an empty array.
		/// </summary>
		public static Connection[] FindConnectionGroups(string groupName)
		{
			try
			{
				Connection[] connections = ConnectionsCache;

				if (ArrayUtils.IsNullOrEmpty(connections))
					return new Connection[0];

				var res = new List<Connection>();
				foreach (var conn in connections)
				{
					if (conn != null)
					{
						if (conn.ConnectionType == ConnectionType.ConnectionGroup && conn.GroupMain == groupName)
						{
							res.Add(conn);
						}
					}
				}
				return res.ToArray();
			}
			catch (NullReferenceException ex)
			{
				LogManager.LogError(ex);
				return new Connection[0];
			}
		}

		/// <summary>
		/// Finds the entry whose Children list holds an item with the same ID as the given one,
		/// returning the first such entry in cache order. Private items are searched in the private
		/// cache, all others in the shared cache.
		/// </summary>
		public static Connection FindConnectionParent(Connection item)
        {
            if (item == null)
                return null;

            Connection[] connectionList = ConnectionsCache;

            if (item.IsPrivate)
                connectionList = PrivateConnectionManager.ConnectionsCache;

            if (connectionList == null)
                return null;

            foreach (var conn in connectionList)
            {
                if (conn != null)
                {
                    foreach (var child in conn.Children)
                    {
						if (child != null)
						{
							if (child.ID == item.ID)
							{
								return conn;
							}
						}
                    }
                }
            }

            return null;
        }

		/// <summary>
		/// Maps each ConnectionContent value to the matching collection. Template and sync cases
		/// build a new array from their manager's list, the other cases return the property value
		/// as is, and unknown values give an empty array.
		/// </summary>
		public static Connection[] FindConnections(ConnectionContent connectionContent)
		{
			switch (connectionContent)
			{
				case ConnectionContent.All:
					return Connections;
				case ConnectionContent.AllActive:
					return Sessions;
				case ConnectionContent.Templates:
					return TemplateManager.LocalTemplates.ToArray();
				case ConnectionContent.Shared_Templates:
					return TemplateManager.SharedTemplates.ToArray();
				case ConnectionContent.Credentials:
					return Credentials;
				case ConnectionContent.StoreCredentialsAndCredentialDataEntries:
					return CredentialsAndCredentialDataEntries;
				case ConnectionContent.ConnectionStrings:
					return ConnectionStrings;
				case ConnectionContent.VPN:
					return VPNs;
				case ConnectionContent.Groups:
					return Groups;
				case ConnectionContent.SessionTools:
					return SessionTools;
				case ConnectionContent.ApplicationTools:
					return ApplicationTools;
				case ConnectionContent.Contact:
					return Contacts;
				case ConnectionContent.DataEntry:
					return DataEntries;
				case ConnectionContent.Computer:
					return Computers;
				case ConnectionContent.Macro:
					return MacroOrScriptOnly;
				case ConnectionContent.Meta:
					return Macros;
				case ConnectionContent.Document:
					return Documents;
				case ConnectionContent.Phonebook:
					return Phonebooks;
				case ConnectionContent.Sync_Configuration:
					return SyncTypeManager.SyncConnections.ToArray();
				default:
					return new Connection[0];
			}
		}

		/// <summary>
		/// A null or empty group name returns the whole cache array itself, not a copy. Otherwise
		/// only entries whose GroupMain equals the name exactly are kept, so entries in subgroups
		/// such as "A\B" are not returned for "A".
		/// </summary>
		public static Connection[] FindConnectionsInGroup(string groupName)
		{
			Connection[] connections = ConnectionsCache;

			if (ArrayUtils.IsNullOrEmpty(connections))
			{
				return new Connection[0];
			}

			if (string.IsNullOrEmpty(groupName))
			{
				return connections;
			}

			return connections.Where((connection) =>
			{
				if (connection.GroupMain == groupName)
					return true;

				return false;
			}).ToArray();
		}

		/// <summary>
		/// Finds all Connections that use the reference connection to be either managed or still managed by another connection
		/// eg if you give a credential as a parameter it will find all Connections that are currently using this credential
		/// </summary>
		public static LinkedConnectionInfo[] FindLinkedConnections(Connection connection)
        {
            if (connection == null)
                return new LinkedConnectionInfo[0];

            // Private entries are scanned first and shared entries second, so the result lists
            // private matches before shared ones.
            List<LinkedConnectionInfo> arrayConnection = new List<LinkedConnectionInfo>();

            foreach (var conn in PrivateConnectionManager.Connections)
            {
                // An override credential that points at the reference, through either its
                // credential or its personal credential ID, is recorded as an override link, and
                // continue skips the other checks so the entry is added only once.
                if (conn.HasPasswordOverride(OverrideMode.UseOverride))
                {
                    if (conn.GetOverrideCredential(OverrideMode.UseOverride).CredentialConnectionID == connection.ID.ToString() || 
                         conn.GetOverrideCredential(OverrideMode.UseOverride).PersonalCredentialConnectionID == connection.ID.ToString())
                    {
                        arrayConnection.Add(new LinkedConnectionInfo(conn, LinkedConnectionInfoOrigin.ConnectionLinkedConnectionOverride));
                        continue;
                    }
                }

                // An entry is kept if any of these six credential IDs equals the reference ID as a
                // string; the chain of != only continues when none of them match.
                if (conn.CredentialConnectionID != connection.ID.ToString() &&
                    conn.Tools.CredentialConnectionID != connection.ID.ToString() &&
                    conn.Tools.IntelAMTCredentialConnectionID != connection.ID.ToString() &&
                    conn.Tools.IntelAMTKVMCredentialConnectionID != connection.ID.ToString() &&
                    conn.Tools.ILOCredentials.CredentialConnectionID != connection.ID.ToString() &&
                    conn.Tools.SpiceworksCredentials.CredentialConnectionID != connection.ID.ToString())
                    continue;

                arrayConnection.Add(new LinkedConnectionInfo(conn, LinkedConnectionInfoOrigin.PrivateConnectionLinkedConnection));
            }

            foreach (var conn in Connections)
            {
                if (conn.HasPasswordOverride(OverrideMode.UseOverride))
                {
                    if (conn.GetOverrideCredential(OverrideMode.UseOverride).CredentialConnectionID == connection.ID.ToString() ||
                         conn.GetOverrideCredential(OverrideMode.UseOverride).PersonalCredentialConnectionID == connection.ID.ToString())
                    {
                        arrayConnection.Add(new LinkedConnectionInfo(conn, LinkedConnectionInfoOrigin.ConnectionLinkedConnectionOverride));
                        continue;
                    }
                }

                // Shared entries are also matched on DataEntry.CredentialConnectionID, a seventh
                // field that the private scan above does not compare.
                if (conn.CredentialConnectionID != connection.ID.ToString() &&
                    conn.Tools.CredentialConnectionID != connection.ID.ToString() &&
                    conn.Tools.IntelAMTCredentialConnectionID != connection.ID.ToString() &&
                    conn.Tools.IntelAMTKVMCredentialConnectionID != connection.ID.ToString() &&
                    conn.Tools.ILOCredentials.CredentialConnectionID != connection.ID.ToString() &&
                    conn.Tools.SpiceworksCredentials.CredentialConnectionID != connection.ID.ToString() &&
                    conn.DataEntry.CredentialConnectionID != connection.ID.ToString())
                    continue;

                arrayConnection.Add(new LinkedConnectionInfo(conn, LinkedConnectionInfoOrigin.ConnectionLinkedConnection));
            }
            return arrayConnection.ToArray();
        }

        /// <summary>
        /// Group entries never have a parent here. A set Parent property wins; otherwise the cache
        /// is scanned in order, and the scan returns null as soon as it reaches the connection's
        /// own entry, so only entries listed before it are tried as parents.
        /// </summary>
        public static Connection FindParent(Connection connection)
        {
            if (connection == null || connection.ConnectionType == ConnectionType.ConnectionGroup)
                return null;
            if (connection.Parent != null)
            {
                return connection.Parent;
            }

            foreach (var testParent in ConnectionsCache)
            {
                if (connection.ID == testParent.ID)
                    return null;

                foreach (var childId in testParent.Children)
                {
                    if (childId.ID == connection.ID)
                        return testParent;
                }
            }
            return null;
        }

        /// <summary>
        /// Drops the last backslash-separated segment of a group path. For example "A\B\C" splits
        /// into three parts and gives "A\B", while "A" or "\A\" leaves one part and gives an empty
        /// string; null or empty input is returned unchanged.
        /// </summary>
        public static string FindParentGroup(string currentGroup)
        {
            if (string.IsNullOrEmpty(currentGroup))
                return currentGroup;
            string[] parts = currentGroup.Split(new[] { "\\" }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length < 2)
                return string.Empty;
            var list = new List<string>(parts);
            list.RemoveAt(list.Count - 1);

            return StringUtils.Concat(list.ToArray(), "\\");
        }

		/// <summary>
		/// Find all Connections that use the reference connection VPN attribute
		/// </summary>
		public static Connection[] FindVPNLinkedConnections(Connection connection)
		{
			if (connection == null)
				return new Connection[0];

			// Matches only on the VPN credential link, comparing VPNCredentialConnectionID with
			// the reference ID converted to a string.
			return ConnectionManager.Connections.Where((conn) =>
			{
				if (conn.VPN.VPNCredentialConnectionID == connection.ID.ToString())
					return true;

				return false;
			}).ToArray();
		}

        /// <summary>
        /// select and display in Tree the reference connection
        /// </summary>
        public static void FocusConnection(Connection currentConnection)
        {
            if (currentConnection == null)
                return;

            // Focusing needs the ID, type and group path so the tree can find the node under its
            // group.
            OpenedConnectionManager.Focus(currentConnection.ID, currentConnection.ConnectionType, currentConnection.GroupMain);
        }

        /// <summary>
        /// if a duplicate connection suffix is defined, the suffix wiil be added to the name
        /// </summary>
        public static string FormatDuplicateConnectionLabel(string connectionName)
        {
            // Appends the configured suffix after a single space once environment variables in it
            // are expanded; with "Server" and a suffix of "(copy)" the result is "Server (copy)",
            // and an empty suffix leaves "Server " with a trailing space.
            return string.Format("{0} {1}", connectionName, VariableManager.ExpandEnvironmentVariables(OptionManager.Options.DuplicateEntrySuffix));
        }

        /// <summary>
        /// Each item kind takes a fresh array from its own type manager; kinds not listed give an
        /// empty array.
        /// </summary>
        public static IConnectionTypeDescriptor[] GetDescriptors(ItemTypeEnum itemTypeEnum)
        {
            switch (itemTypeEnum)
            {
                case ItemTypeEnum.Connection:
                    return ConnectionTypeManager.Descriptors.ToArray();
                case ItemTypeEnum.TemplateConnection:
                    return TemplateConnectionTypeManager.Descriptors.ToArray();
                case ItemTypeEnum.Credential:
                    return CredentialManager.Descriptors.ToArray();
                case ItemTypeEnum.Document:
                    return DocumentTypeManager.Descriptors.ToArray();
                case ItemTypeEnum.ConnectionGroup:
                    return GroupConnectionTypeManager.Descriptors.ToArray();
                case ItemTypeEnum.DataEntry:
                    return DataEntryConnectionTypeManager.Descriptors.ToArray();
                case ItemTypeEnum.SessionTool:
                    return SessionToolTypeManager.Descriptors.ToArray();
                case ItemTypeEnum.VPN:
                    return VPNManager.Descriptors.ToArray();
                default:
                    return new IConnectionTypeDescriptor[0];
            }
        }

        public static int GetEntryCount(Connection[] connectionItems)
        {
            if (ArrayUtils.IsNullOrEmpty(connectionItems))
                return 0;

            // Only items whose IsConnection is true are counted, so groups or other entries mixed
            // into the array do not add to the total.
            return connectionItems.Count(c => c.IsConnection);
        }

        public static string GetGroupName(object selectedItem)
        {
            // Returns null for anything that is not a Connection, including null.
            var conn = selectedItem as Connection;

            if (conn == null)
                return null;

            return conn.GroupMain;
        }

        /// <summary>
        /// Collects the distinct non-empty GroupTab values in the order they first appear in the
        /// cache; IndexOf makes the duplicate test case-sensitive.
        /// </summary>
        public static string[] GetGroupTabs()
        {
            var ret = new List<String>();
            foreach (Connection conn in ConnectionsCache)
            {
                if (!string.IsNullOrEmpty(conn.GroupTab))
                {
                    if (ret.IndexOf(conn.GroupTab) < 0)
                        ret.Add(conn.GroupTab);
                }
            }
            return ret.ToArray();
        }

        public static string GetId(object selectedItem)
        {
            var conn = selectedItem as Connection;

            if (conn == null)
                return null;

            return conn.ID.ToString();
        }

        /// <summary>
        /// Both out cancel and the return value are always false and null here, whatever connection
        /// is passed.
        /// </summary>
        public static string GetMessageOpenSession(Connection connection, out bool cancel)
        {
            cancel = false;

            bool prompt = false;

            if (connection != null)
            {
                prompt = connection.Events.OpenCommentPrompt;
            }

            return null;
        }

        public static string GetMessageOpenSessionFormBrowserExtension(Connection connection, out bool cancel)
        {
            cancel = false;

            return null;
        }

        public static Connection[] GetProcessedMultiGroups(IEnumerable<Connection> connectionList)
        {
            return ProcessMultiGroups(connectionList);
        }

        /// <summary>
        /// Virtual group entries are created once per name and stored in groupConnections, so later
        /// calls with the same name return the same instance.
        /// </summary>
        public static Connection GetVirtualGroupConnection(string groupName)
        {
            var ret = groupConnections.Get(groupName);

            if (ret != null)
            {
                return ret;
            }

            ret = CreateVirtualGroupConnection(groupName);
            groupConnections.Add(groupName, ret);

            return ret;
        }

        /// <summary>
        /// The null check makes the call a no-op when nothing has subscribed to ConnectionsChanged.
        /// </summary>
        public static void InvokeConnectionChanged()
        {
            if (ConnectionsChanged != null)
                ConnectionsChanged();
        }

        /// <summary>
        /// A type is excluded when the global options exclude it, or when data source settings are
        /// loaded and exclude it; without loaded settings only the global options count.
        /// </summary>
        public static bool IsExcludedType(string typeID)
        {
            if (OptionManager.Options.IsExludedType(typeID))
            {
                return true;
            }

            if (DataSourceManager.DataSourceSettings != null)
            {
                if (DataSourceManager.DataSourceSettings.IsExludedType(typeID))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Same test as the string overload, except a descriptor whose IsSupported is false is
        /// always excluded.
        /// </summary>
        public static bool IsExcludedType(IConnectionTypeDescriptor descriptor)
        {
            if (OptionManager.Options.IsExludedType(descriptor.TypeID) || !descriptor.IsSupported)
            {
                return true;
            }

            if (DataSourceManager.DataSourceSettings != null)
            {
                if (DataSourceManager.DataSourceSettings.IsExludedType(descriptor.TypeID))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// A group is rejected when any bad group's GroupMain equals it either as given or with a
        /// trailing backslash; "Servers" is rejected by "Servers" or "Servers\".
        /// </summary>
        public static bool IsGroupAllowed(string group, List<Connection> badGroups)
        {
            string groupSub = group + "\\";

            if (badGroups.Any((bg) => { return bg.GroupMain == groupSub; }))
            {
                return false;
            }

            if (badGroups.Any((bg) => { return bg.GroupMain == group; }))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// A missing Putty section or a port of 0 counts as default. Otherwise SubMode 2 or 3 with
        /// port 22 and SubMode 1 with port 23 count as default; SubMode 1 with port 22 returns
        /// false.
        /// </summary>
        public static bool IsPuttyDefaultPort(Connection connection)
        {
            if (connection.Putty == null)
                return true;

            if (connection.Putty.Port == 0 ||  // not set
                (connection.SubMode == 0 && connection.Putty.Port == 0) ||
                (connection.SubMode == 2 && connection.Putty.Port == 22) ||
                (connection.SubMode == 3 && connection.Putty.Port == 22) ||
                (connection.SubMode == 1 && connection.Putty.Port == 23))
                return true;

            return false;
        }

        /// <summary>
        /// Determines whether the connection at parameter is using a VPN
        /// NOTE : For best performance use the ConnectionDefinitionManager.IsVPNType(Connection connection) method
        /// </summary>
        public static bool IsVPNType(string connectionID, bool checkForTemplate = true)
        {
            // Looks up the entry by ID first, then defers to ConnectionDefinitionManager with true
            // as its second argument.
            var connection = FindConnection(connectionID);

            return ConnectionDefinitionManager.IsVPNType(connection, true);
        }

        public static void LoadDataSourceSettingsFromOfflineIfNotYetLoaded()
        {
            // Offline settings are read only when no settings are cached yet, so settings that are
            // already loaded are kept.
            if (dataSourceSettingsCache != null)
                return;

            DataSourceSettings = OfflineManager.GetDataSourceSettings(DataSource);
        }

        public static void Logoff()
        {
            DataSource.Logoff(true);

            // Clearing the ready flag and the cache before the refresh makes the view rebuild from
            // an empty state.
            IsReady = false;

            connectionsCache = null;
            // RefreshConnections reads this flag to choose its log-off path; the finally block
            // clears it even if the view refresh throws.
            IsInLogOffState = true;
            try
            {
                UIService.RefreshView(false);
            }
            finally
            {
                IsInLogOffState = false;
            }
        }

		public static Business.Connectors.Results.ConnectionResult OpenConnection(Connection connection, OpenConnectionMode mode)
		{
			// Wraps the mode in a new OpenConnectionParameter and passes no third argument.
			return OpenConnection(connection, new OpenConnectionParameter(mode), null);
		}

		public static Business.Connectors.Results.ConnectionResult OpenConnections(Connection[] connectionList, OpenConnectionParameter parameter)
		{
			if (ArrayUtils.IsNullOrEmpty(connectionList))
				return null;

			// The confirmation appears only when the caller asks for it, the option is on and the
			// count is above the threshold; with a threshold of 5, six connections prompt and five
			// do not. Declining returns null and opens nothing.
			if (parameter.WarnOnMultipleOpen)
			{
				if (OptionManager.Options.MultiOpenConnectionWarning)
				{
					if (connectionList.Length > OptionManager.Options.MultiOpenConnectionWarningCount)
					{
						if (!UIService.ShowConfirmationMessage(string.Format(Properties.MsgResources.ConfirmOpenMultiSessions, connectionList.Length), false))
						{
							return null;
						}
					}
				}
			}

			// OpenAs swaps the list for the one OpenConnectionAs returns and switches the mode to
			// Normal, so each item then opens normally; a null result cancels the whole batch.
			if (parameter.Mode == OpenConnectionMode.OpenAs)
			{
				var res = OpenConnectionAs(connectionList);
				if (res == null)
					return null;

				parameter.Mode = OpenConnectionMode.Normal;
				connectionList = res;
			}

			Business.Connectors.Results.ConnectionResult result = null;
			foreach (var single in connectionList)
			{
				// Each item gets its own clone so changes one open makes to the parameter do not
				// reach the next item.
				var cloneParameter = parameter.Clone();

				result = OpenConnection(single, cloneParameter, null);

				// Batches wait between opens, including after the last item; the wait is the
				// option times 1000, or 500 when that product is zero, so an option of 2 gives
				// 2000.
				if (connectionList.Length > 1)
				{
					int seconds = OptionManager.Options.BatchOpenWaitInterval * 1000;
					if (seconds == 0)
						seconds = 500;

					UIService.Sleep(seconds);
				}

				// DoEvents lets queued window messages run between opens so the UI keeps
				// responding during a long batch.
				Application.DoEvents();
			}

			// Only the result of the last connection opened is returned.
			return result;
		}

		/// <summary>
		/// Each item is prepared with copying forced on and substitution resolve mode, so the given
		/// connections are not changed; a null item gives a null entry in the result.
		/// </summary>
		public static Connection[] Prepare(Connection[] connectionList, bool applyCredentials, bool applyAlternateHost, bool applyVPN, bool applyOverrideCredentials)
		{
			var cloneList = new List<Connection>();

			foreach (var item in connectionList)
			{
				var preparedItem = Prepare(item, applyCredentials, applyAlternateHost, applyVPN, true, applyOverrideCredentials, CredentialResolveMode.ResolveSubstitution);
				cloneList.Add(preparedItem);
			}

			return cloneList.ToArray();
		}

		public static Connection Prepare(Connection connection, bool applyCredentials, bool applyAlternate, bool applyVPN, bool copy = true, bool applyOverrideCredentials = true, CredentialResolveMode credentialResolveMode = CredentialResolveMode.ResolveSubstitution, bool skipDependentConnections = false)
		{
			if (connection == null)
				return null;

			// Copying by default keeps the cached connection untouched while credentials and
			// variables are written into the copy.
			if (copy)
				connection = connection.Copy(null);

			// Inherited VPN settings are applied before credentials because the VPN credential
			// lookup below reads connection.VPN.
			if (applyVPN)
			{
				if (connection.VPN.Mode == VPNMode.Inherited)
				{
					VPNManager.ApplyInheritedVPN(connection);
				}
			}

			connection.ApplyOverrideCredential(OverrideMode.UseOverride, applyOverrideCredentials);

			if (applyCredentials)
			{
				CredentialManager.ApplyCredential(connection, connection.CredentialConnectionID, CredentialRepositoryDestination.Default, null, credentialResolveMode);

				// The VPN credential is applied for every VPN application except the two OpenVPN
				// values.
				if (connection.VPN.Application != VPNApplication.OpenVPN &&
					connection.VPN.Application != VPNApplication.OpenVPN_CE)
				{
					CredentialManager.ApplyCredential(connection, connection.VPN.VPNCredentialConnectionID, CredentialRepositoryDestination.Vpn, connection.VPN.PrivateVaultSearchString, CredentialResolveMode.ResolveSubstitution);
				}

				CredentialManager.ApplyCredential(connection, connection.RDP.GatewayCredentialConnectionID, CredentialRepositoryDestination.RDPGateway, connection.RDP.GatewayPrivateVaultSearchString, CredentialResolveMode.ResolveSubstitution);
				CredentialManager.ApplyCredential(connection, connection.DataEntry.CredentialConnectionID, CredentialRepositoryDestination.DataEntry, null, CredentialResolveMode.ResolveSubstitution);
				CredentialManager.ApplyCredential(connection, connection.DataEntry.SendKeyCredentialConnectionID, CredentialRepositoryDestination.DataEntrySendKey, null, CredentialResolveMode.ResolveSubstitution);
				CredentialManager.ApplyCredential(connection, connection.Putty.ProxyCredentialConnectionID, CredentialRepositoryDestination.PuttyProxy, null, CredentialResolveMode.ResolveSubstitution);
			}

			if (applyAlternate)
			{
				// A failure while preparing the gateway or alternate address aborts preparation
				// and returns null, so callers must handle a null result.
				if (!PrepareGatewayAndAlternateAddress(connection))
					return null;
			}

			ApplyPuttyCredentialModePassword(connection);
			ApplyVPNHostSubstitution(connection);
			ApplyEnvironmentVariables(connection);
			ApplyMacroSubstitution(connection);

			// The after-connection typing macro is saved before ApplyVariables and written back
			// into its result afterwards, so variable expansion does not change it.
			var postMacro = connection.Events.AfterConnectionTypingMacro;
			var conn = VariableManager.ApplyVariables(false, false, connection, 0);

			conn.Events.AfterConnectionTypingMacro = postMacro;

			return conn;
		}

		public static bool RefreshConnections()
        {
            // The lock stops two refreshes from running at once, and RefreshingConnections is set
            // for the whole refresh and cleared in finally even on an early return or exception.
            lock (refreshConnectionLock)
            {
                RefreshingConnections = true;
                try
                {
                    // During Logoff the data source has already logged off, so the list is
                    // reloaded through LoadConnections(true) and true is returned.
                    if (IsInLogOffState)
                    {
                        LoadConnections(true);
                        return true;
                    }
                    else
                    {
                        var res = LoadConnections(DataSource);
                        {
                            if (RootConnectionManager.HasRootConnection)
                            {
                                // When a root connection exists and migration changes the data
                                // source, the list is loaded again so it reflects the migrated
                                // data.
                                if (MigrationConnectionManager.MigrateDataSource(DataSourceManager.DataSource, RootConnectionManager.RootConnection, Connections))
                                {
                                    res = LoadConnections(DataSource);
                                }
                            }

                            // Images are loaded only after a successful load.
                            if (res)
                            {
                                ImageManager.LoadConnectionImages(Connections);
                            }
                        }

                        RefreshDatasourceID();

                        // An offline sync in progress also counts as success, so a failed load
                        // then still returns true.
                        return res || OfflineManager.IsSyncingChanges;
                    }
                }
                finally
                {
                    RefreshingConnections = false;
                }
            }
        }
	}
}
