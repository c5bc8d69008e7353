/*
 * Keeps one cached list of private vault connections for the current data source.
 * PrivateDataSource lazily creates one private vault data source for each data source ID. Refresh
 * logs into that source, fetches its connections, filters them, marks them private and stores them
 * in the shared deserializer. Members such as Connections and FindConnection(Guid) call Refresh
 * while IsLoaded is false; ConnectionsCache and the group lookups read the deserializer as it
 * stands. Reset runs on each data source change, while the offline Saving handler and the content
 * methods move serialized content between the data source and the offline cache by cache ID.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class PrivateConnectionManager
    {
        public const string GroupPrefix = "(PrivateVault)\\";

        /// <summary>
        /// Single shared store for the private connections. Every list property and lookup below
        /// reads from it, and each call here that clears, sets or adds to it is followed by
        /// UpdateCounting, so the counters match its content.
        /// </summary>
        static readonly ConnectionManager.DeserializerConnection deserializer = new ConnectionManager.DeserializerConnection();

        /// <summary>
        /// Maps a data source ID to its private vault data source. PrivateDataSource adds entries
        /// on first use; RemoveDataSource and ClearDataSources drop them.
        /// </summary>
        static readonly Hashtable privateKeyDataSources = new Hashtable();

        /// <summary>
        /// The counters below are written only through UpdateCounting, which zeroes and rebuilds
        /// them on each call.
        /// </summary>
        static int contactCount;
        static int credentialCount;
        static int dataEntryCount;
        static int groupCount;
        static int documentCount;
        static bool isLoaded;
        static int itemCount;
        static int sessionCount;
        static int scriptCount;
        static int subConnectionCount;

        static PrivateConnectionManager()
        {
            // Switching data sources clears the cache and marks it unloaded, so the next read of
            // Connections refreshes against the new source's vault.
            DataSourceManager.DataSourceChanged += (sender, e) =>
            {
                Reset();
            };

            // Skipped when the private vault is unsupported or the app is offline. Otherwise
            // LoadConnectionContent runs with nullIfNotChanged set. When offline reading is
            // allowed and the stored cache ID differs from the current one, that call fetches the
            // content and writes it to the offline cache.
            OfflineManager.Saving += (ds) =>
            {
                using (DebugStopwatchManager.Create(nameof(OfflineManager.Saving), true, ProfilerLevel.Diagnostic))
                {

                    if (!PrivateConnectionManager.IsSupported)
                        return;

                    if (OfflineManager.IsOffline)
                        return;

                    var content = PrivateConnectionManager.LoadConnectionContent(PrivateConnectionManager.GetPrivateConnectionCacheID(), true);
                }
            };
        }

        /// <summary>
        /// Add the new connection in private ConnectionManager pool
        /// </summary>
        /// <param name="connection"></param>
        public static void AddConnection(Connection connection)
        {
            // Recounts so the counters include the added connection.
            deserializer.AddConnection(connection);
            UpdateCounting();
        }

        public static void Refresh()
        {
            // When the vault is unsupported, or the connection manager is not ready while online,
            // the cache is emptied and IsLoaded stays unchanged. If it was false, the next read of
            // Connections tries Refresh again.
            if (!PrivateConnectionManager.IsSupported || (!ConnectionManager.IsReady && !Kernel.OfflineService.IsOffline))
            {
                deserializer.ClearConnections();
                UpdateCounting();
                return;
            }

            using (DebugStopwatchManager.Create(nameof(Refresh), true, ProfilerLevel.Diagnostic))
            {
                try
                {
                    // A missing private data source, or HasSessionChanged returning false, keeps
                    // the current cache as is. The finally block still sets IsLoaded.
                    if (PrivateDataSource == null ||
                        !PrivateDataSource.HasSessionChanged())
                        return;

                    // Clearing happens before login, so a failed login or fetch leaves an empty
                    // cache rather than the previous content.
                    deserializer.ClearConnections();

                    try
                    {
                        // One login attempt only. If it fails, Refresh returns with an empty cache
                        // that is still marked loaded, so no retry happens until Reset.
                        if (!PrivateDataSource.IsLogged)
                        {
                            PrivateDataSource.Login();

                            if (!PrivateDataSource.IsLogged)
                                return;
                        }

                        var conns = PrivateDataSource.GetConnections();

                        if (ArrayUtils.IsNullOrEmpty(conns))
                            return;

                        // Filtering happens before marking, so only the entries that were kept get
                        // IsPrivate set.
                        conns = FilterConnections(conns);

                        // Sets IsPrivate on top-level connections and their direct children only;
                        // deeper levels are not visited.
                        foreach (var conn in conns)
                        {
                            conn.IsPrivate = true;
                            if (conn.Children != null)
                            {
                                foreach (var conn2 in conn.Children)
                                {
                                    conn2.IsPrivate = true;
                                }
                            }
                        }

                        deserializer.SetConnections(conns);
                    }
                    catch (Exception ex)
                    {
                        LogManager.LogDebug(ex);

                        if (ex is UserCancelConnectionException)
                            PrivateDataSource.IsLogged = false;
                    }
                    // Reached after success or a caught exception. The early returns inside the
                    // inner try leave the method and skip this image load.
                    ImageManager.LoadConnectionImagesAddHoc(deserializer.GetConnections());
                }
                finally
                {
                    // Runs on every path past the first guard, including early returns and
                    // failures, so one Refresh marks the cache loaded whatever its result.
                    isLoaded = true;
                    UpdateCounting();
                }
            }
        }

        /// <summary>
        /// In vault application mode, drops null entries and entries not available in the password
        /// vault. In any other mode the array is returned unchanged, nulls included.
        /// </summary>
        private static Connection[] FilterConnections(Connection[] list)
        {
            if (ApplicationManager.IsVault)
            {
                list = list.Where(c => c != null && c.IsAvailableInPasswordVault).ToArray();
            }

            return list;
        }

        public static void RemoveDataSource(string dataSourceID)
        {
            if (privateKeyDataSources.Contains(dataSourceID))
            {
                privateKeyDataSources.Remove(dataSourceID);
            }
        }

        /// <summary>
        /// Return all connections (normal, meta)
        /// Refresh if it's needed
        /// </summary>
        public static Connection[] Connections
        {
            // Returns a new empty array when unsupported. Otherwise it refreshes if needed and
            // calls ValidateConnections(false) on the deserializer before reading from it.
            get
            {
                if (!IsSupported)
                    return new Connection[] { };

                if (!IsLoaded)
                    Refresh();

                deserializer.ValidateConnections(false);

                return deserializer.GetConnections();
            }
        }

        /// <summary>
        /// Return all connections (normal, meta) in cache (don't refresh)
        /// </summary>
        public static Connection[] ConnectionsCache
        {
            // No IsSupported check and no refresh, so this can be empty or stale until something
            // calls Refresh.
            get { return deserializer.GetConnections(); }
        }

        /// <summary>
        /// Connections in zero or one group are copied as they are. A connection in several groups
        /// is passed alone to GetProcessedMultiGroups, and every connection that call returns is
        /// added in its place.
        /// </summary>
        public static Connection[] ConnectionsWithMultiGroups
        {
            get
            {
                var newList = new List<Connection>();

                foreach (var con in Connections)
                {
                    if (con.Groups.Length <= 1)
                    {
                        newList.Add(con);
                    }
                    else
                    {
                        Connection[] results = new[]
                                                   {
                                                       con
                                                   };

                        results = ConnectionManager.GetProcessedMultiGroups(results);
                        newList.AddRange(results);
                    }
                }

                return newList.ToArray();
            }
        }

        /// <summary>
        /// Return all connections and all containt connections (normal, meta)
        /// </summary>
        public static Connection[] ConnectionWithSubConnections
        {
            // Reads the cache without refreshing. All top-level connections come first, followed
            // by the direct children of each parent in order; grandchildren are not added.
            get
            {
                var newList = new List<Connection>();
                var original = ConnectionsCache;
                newList.AddRange(original);
                foreach (var connection in original.Where(a => a.Children.Length > 0))
                {
                    newList.AddRange(connection.Children);
                }

                return newList.ToArray();
            }
        }

        public static int ContactCount
        {
            get { return contactCount; }
            private set { contactCount = value; }
        }

        public static int CredentialCount
        {
            get { return credentialCount; }
            private set { credentialCount = value; }
        }

        public static Connection[] CredentialsAndCredentialDataEntries
        {
            get
            {
                if (!PrivateConnectionManager.IsSupported)
                    return new Connection[] { };

                // Keeps Credential entries, and DataEntry entries whose data entry has the
                // Credential type, from both the top level and direct children of the cache.
                return ConnectionWithSubConnections.Where(x =>
                    (x.ConnectionType == ConnectionType.Credential) ||
                    (x.ConnectionType == ConnectionType.DataEntry && x.DataEntry.HasType(DataEntryConnectionType.Credential))).ToArray();
            }
        }

        public static int DataEntryCount
        {
            get { return dataEntryCount; }
            private set { dataEntryCount = value; }
        }

        public static int DocumentCount
        {
            get { return documentCount; }
            private set { documentCount = value; }
        }

        /// <summary>
        /// Total items shown on main tree 
        /// </summary>
        public static int EntryCount
        {
            // Sums six counters and leaves out GroupCount and the script tool count. Example: 3
            // sessions, 2 credentials and 4 sub-connections give 9.
            get
            {
                return SessionCount + DataEntryCount + CredentialCount + SubConnectionCount + DocumentCount + ContactCount;
            }
        }

        public static int GroupCount
        {
            get { return groupCount; }
            private set { groupCount = value; }
        }

        /// <summary>
        /// Determine if we are in password vault mode and if we should show the private group
        /// </summary>
        public static bool IsCurrent
        {
            get
            {
                // Returns false when there are no data source settings or the private vault is
                // disabled, and otherwise true only in the PasswordVault view mode.
                if (DataSourceManager.DataSourceSettings == null || DataSourceManager.DataSourceSettings.DisablePrivateVault)
                    return false;

                return UIService.ViewMode == ViewMode.PasswordVault;
            }
        }

        public static bool IsLoaded
        {
            get { return isLoaded; }
            private set { isLoaded = value; }
        }

        public static bool IsReadOnly
        {
            // Reading PrivateDataSource creates a vault source if missing, so null here means
            // creation gave null or an object of another type.
            get { return PrivateDataSource == null || PrivateDataSource.IsReadOnly; }
        }

        /// <summary>
        /// Determine if the bank is currently loaded and logged
        /// </summary>
        public static bool IsReady
        {
            // Needs a private data source and a ready connection manager. For an online drive
            // private source, the logged state comes from the main data source when that is an
            // RDMO source, and from the drive source otherwise. Any other private source counts as
            // ready without a login check.
            get
            {
                if (PrivateDataSource == null)
                    return false;

                if (!ConnectionManager.IsReady)
                    return false;

                var onlineDriveDataSource = PrivateDataSource as Business.DataSources.DaldevelOnlineDriveConnectionDataSource;
                if (onlineDriveDataSource != null)
                {
                    if (DataSourceManager.DataSource is Business.DataSources.RDMOConnectionDataSource)
                        return DataSourceManager.DataSource.IsLogged;

                    return onlineDriveDataSource.IsLogged;
                }

                return true;
            }
        }

        /// <summary>
        /// Detemine if the current data source support private vault
        /// </summary>
        public static bool IsSupported
        {
            get
            {
                // Needs a current data source, the private vault left enabled in the settings, and
                // the data source's security reporting private vault support.
                if (DataSourceManager.DataSource == null)
                    return false;

                if (DataSourceManager.DataSourceSettings.DisablePrivateVault)
                    return false;

                return DataSourceManager.DataSource.Security.IsPrivateVaultSupported;
            }
        }

        /// <summary>
        /// Main count shown on the information pane
        /// Note : don't change this value
        /// </summary>
        public static int ItemCount
        {
            // Counts each non-null top-level connection once; children go to SubConnectionCount
            // only.
            get { return itemCount; }
            private set { itemCount = value; }
        }

        /// <summary>
        /// Gets the private connection data source.
        /// </summary>
        public static Business.DataSources.BaseConnectionDataSource PrivateDataSource
        {
            // Looks up the current data source ID and creates and stores a vault source on first
            // use. Example: moving from source A to B adds a second entry, and A's entry stays
            // until it is removed or cleared. The as-cast gives null if the stored object is not a
            // BaseConnectionDataSource.
            get
            {
                if (!privateKeyDataSources.Contains(DataSourceManager.DataSourceID))
                {
                    privateKeyDataSources[DataSourceManager.DataSourceID] =
                        Kernel.DataSourceService.CreatePrivateVaultXmlDataSource();
                }

                return privateKeyDataSources[DataSourceManager.DataSourceID] as Business.DataSources.BaseConnectionDataSource;
            }
        }

        public static int SessionCount
        {
            get { return sessionCount; }
            private set { sessionCount = value; }
        }

        public static int SessionScriptToolCount
        {
            get { return scriptCount; }
            private set { scriptCount = value; }
        }

        public static Connection[] SessionTools
        {
            get
            {
                if (!PrivateConnectionManager.IsSupported)
                    return new Connection[] { };

                // Goes through Connections, so it may refresh. It keeps top-level session script
                // tools that are not shared templates.
                return Connections.Where(c => c.ConnectionType == ConnectionType.SessionScriptTool && !c.SharedTemplate).ToArray();
            }
        }

        public static int SubConnectionCount
        {
            get { return subConnectionCount; }
            private set { subConnectionCount = value; }
        }

        public static void ClearDataSources()
        {
            // Drops every cached vault source; the next PrivateDataSource read creates a fresh one
            // for the current ID.
            privateKeyDataSources.Clear();
        }

        /// <summary>
        /// Reads through Connections, which may trigger a refresh. Only top-level entries that are
        /// not multi-group are kept.
        /// </summary>
        public static Connection[] ConnectionsNoMultiGroup()
        {
            var newList = new List<Connection>();

            newList.AddRange(Connections // Private Connections
                .Where(c => !c.IsMultiGroup));
            return newList.ToArray();
        }

        public static Connection FindConnection(string connectionId)
        {
            if (!IsSupported)
                return null;

            // A null or malformed ID makes the Guid constructor throw. The catch turns that, and
            // any exception from the lookup, into null.
            try
            {
                return FindConnection(new Guid(connectionId));
            }
            catch
            {
                return null;
            }
        }

        public static Connection FindConnection(Guid connectionId, string groupMain = null)
        {
            if (!IsSupported)
                return null;

            if (!IsLoaded)
                Refresh();

            // Scans each parent and then its direct children, and the first match wins. The
            // groupMain filter applies only to top-level entries; a child matches on ID alone.
            foreach (Connection conn in ConnectionsCache)
            {
                if (conn.ID == connectionId)
                {
                    if (groupMain == null || (conn.GroupMain == groupMain))
                    {
                        return conn;
                    }
                }

                foreach (Connection c in conn.Children)
                {
                    if (c.ID == connectionId)
                    {
                        return c;
                    }
                }
            }
            return null;
        }

        public static Connection FindConnectionGroup(string groupName, bool allowNull = true)
        {
            if (!IsSupported)
                return null;

            // An empty cache returns null even when allowNull is false, so no virtual group is
            // created in that case.
            if (ArrayUtils.IsNullOrEmpty(ConnectionsCache))
                return null;

            foreach (Connection conn in ConnectionsCache)
            {
                if (conn != null && conn.ConnectionType == ConnectionType.Group)
                {
                    // Exact, case-sensitive comparison on GroupMain, and the first matching group
                    // is returned. No refresh is done before the scan.
                    if (conn.GroupMain == groupName)
                    {
                        return conn;
                    }
                }
            }

            if (allowNull)
                return null;

            // Reached only when no group matched and the caller asked for a non-null result.
            return ConnectionManager.CreateVirtualGroupConnection(groupName);
        }

        public static Connection[] FindConnectionGroups(string groupName)
        {
            // Returns null when unsupported but an empty array when the cache is empty, so callers
            // must handle both.
            if (!IsSupported)
                return null;

            var connections = ConnectionsCache;
            if (ArrayUtils.IsNullOrEmpty(connections))
                return new Connection[] {};

            var list = new List<Connection>();
            foreach (Connection conn in connections)
            {
                if (conn != null)
                {
                    if (conn.ConnectionType == ConnectionType.Group)
                    {
                        if (conn.GroupMain == groupName)
                        {
                            list.Add(conn);
                        }
                    }
                }
            }
            return list.ToArray();
        }

        /// <summary>
        /// Matches names case-insensitively across top-level connections and their direct children,
        /// refreshing first if needed. A null name is compared as an empty string.
        /// </summary>
        public static string FindConnectionIDByName(string name, bool checkGlobalAvailability = false)
        {
            if (!IsSupported)
                return null;

            if (!IsLoaded)
                Refresh();

            if (name == null)
                name = string.Empty;

            foreach (var connection in ConnectionsCache)
            {
                if (connection.Name.ToLowerInvariant() == name.ToLowerInvariant())
                {
                    // Passes when no availability check was asked, when the entry is Limited, or
                    // when the entry is Default and the global option is Limited. A name match
                    // that fails this test does not stop the search.
                    if (!checkGlobalAvailability ||
                        connection.PrivateVaultGlobalAvailability == PrivateVaultGlobalAvailability.Limited ||
                        (connection.PrivateVaultGlobalAvailability == PrivateVaultGlobalAvailability.Default &&
                         OptionManager.Options.PrivateVaultGlobalAvailability == PrivateVaultGlobalAvailability.Limited))
                    {
                        return connection.ID.ToString();
                    }
                }

                foreach (var subConnection in connection.Children)
                {
                    if (subConnection.Name.ToLowerInvariant() == name.ToLowerInvariant())
                    {
                        if (!checkGlobalAvailability ||
                            subConnection.PrivateVaultGlobalAvailability == PrivateVaultGlobalAvailability.Limited ||
                            (subConnection.PrivateVaultGlobalAvailability == PrivateVaultGlobalAvailability.Default &&
                             OptionManager.Options.PrivateVaultGlobalAvailability == PrivateVaultGlobalAvailability.Limited))
                        {
                            return subConnection.ID.ToString();
                        }
                    }
                }
            }

            // Not found gives the empty Guid as a string, while unsupported gives null.
            return Guid.Empty.ToString();
        }

        public static Connection[] FindConnectionsInGroup(string groupName)
        {
            // No IsSupported check and no refresh; this works on whatever is cached.
            var connections = ConnectionsCache;
            if (ArrayUtils.IsNullOrEmpty(connections))
                return new Connection[] {};

            if (string.IsNullOrEmpty(groupName))
                return connections;

            // Matches the group itself and every descendant by its backslash-separated path.
            // Example: groupName "A" matches "A" and "A\B" but not "AB".
            return connections.Where(c => c.GroupMain != null && ((c.GroupMain == groupName) || (c.GroupMain.StartsWith(groupName + "\\")))).ToArray();
        }

        public static string GetPrivateConnectionCacheID()
        {
            // Offline, the ID stored by the offline manager is used; online, it comes from the
            // current data source's security.
            if (OfflineManager.IsOffline)
                return OfflineManager.PrivateConnectionCacheID;
            else
                return DataSourceManager.DataSource.Security.GetPrivateConnectionCacheID();
        }

        public static Business.DataSources.BaseConnectionDataSource GetPrivateDataSource(string dataSourceID)
        {
            // Unlike PrivateDataSource, this never creates a vault source and returns null for an
            // unknown ID.
            if (!privateKeyDataSources.Contains(dataSourceID))
                return null;

            return privateKeyDataSources[dataSourceID] as Business.DataSources.BaseConnectionDataSource;
        }

        public static bool IsPrivateConnection(Connection connection)
        {
            if (connection == null)
                return false;

            // Compares IDs against cached top-level entries only, so a child connection gives
            // false. No refresh is done.
            foreach (var privateConnection in ConnectionsCache)
            {
                if (privateConnection.ID == connection.ID)
                    return true;
            }

            return false;
        }

        public static string LoadConnectionContent(string cacheID, bool nullIfNotChanged = false)
        {
            // Offline, the stored copy is returned without any fetch.
            if (OfflineManager.IsOffline)
                return OfflineManager.PrivateConnections;

            // When offline reading is not allowed, content is fetched from the data source and not
            // written to the offline cache.
            if (!OfflineManager.AllowOffline(OfflineMode.OfflineRead))
                return DataSourceManager.DataSource.Security.GetPrivateConnections();

            string currentCacheID = OfflineManager.PrivateConnectionCacheID;
            // Matching cache IDs mean the stored copy is current: null is returned when asked,
            // otherwise the stored copy. A mismatch fetches fresh content and stores it under the
            // given cacheID.
            if (OfflineManager.CompareCacheID(cacheID, currentCacheID))
            {
                if (nullIfNotChanged)
                    return null;

                return OfflineManager.PrivateConnections;
            }
            else
            {
                Business.DataSources.BaseConnectionDataSource ds = DataSourceManager.DataSource;
                string content = ds.Security.GetPrivateConnections();
                OfflineManager.SetPrivateConnections(content, cacheID);

                return content;
            }
        }

        /// <summary>
        /// Reset error and mark connection loaded to false
        /// </summary>
        public static void Reset()
        {
            deserializer.ClearConnections();
            // Reading PrivateDataSource here creates a vault source for the current ID if none
            // exists yet. Clearing its cache ID goes with the IsLoaded reset below.
            if (PrivateDataSource != null)
                PrivateDataSource.ConnectionCacheID = string.Empty;

            IsLoaded = false;
            UpdateCounting();
        }

        /// <summary>
        /// Save the string content of the private connections
        /// </summary>
        /// <param name="content">The content.</param>
        public static void SaveConnectionContent(string content)
        {
            if (!IsSupported)
                return;

            // Online, content is written to the data source before the offline copy is updated.
            // Offline, it is only stored locally under the offline cache ID.
            if (!OfflineManager.IsOffline)
                DataSourceManager.DataSource.Security.SavePersonalConnections(content);

            OfflineManager.SetPrivateConnections(content, PrivateConnectionManager.GetPrivateConnectionCacheID());
        }

        /// <summary>
        /// Update reporting informations about underlining connections in bank
        /// </summary>
        private static void UpdateCounting()
        {
            // All counters are zeroed first, so each call rebuilds them from the deserializer's
            // current content.
            SessionCount = 0;
            GroupCount = 0;
            CredentialCount = 0;
            DataEntryCount = 0;
            DocumentCount = 0;
            ContactCount = 0;
            scriptCount = 0;
            subConnectionCount = 0;
            itemCount = 0;

            // Only the first matching type test counts each parent: group, credential, data entry,
            // session, script tool, document, then contact. Children are added to
            // SubConnectionCount without being classified. Example: a group with 2 children plus
            // one session give ItemCount 2, GroupCount 1, SessionCount 1, SubConnectionCount 2 and
            // EntryCount 3.
            foreach (var conn in deserializer.Connections)
            {
                if (conn != null)
                {
                    subConnectionCount += conn.Children.Length;

                    itemCount++; // Add parent

                    if (ConnectionDefinitionManager.IsGroupType(conn, true))
                        GroupCount++;
                    else if (ConnectionDefinitionManager.IsCredentialType(conn, true))
                        CredentialCount++;
                    else if (ConnectionDefinitionManager.IsDataEntryType(conn, true))
                        DataEntryCount++;
                    else if (ConnectionDefinitionManager.IsSessionType(conn, true))
                        SessionCount++;
                    else if (ConnectionDefinitionManager.IsSessionScriptToolType(conn, true))
                        scriptCount++;
                    else if (ConnectionDefinitionManager.IsDocumentType(conn, true))
                        documentCount++;
                    else if (ConnectionDefinitionManager.IsContactType(conn, true))
                        contactCount++;
                }
            }
        }
    }
}
