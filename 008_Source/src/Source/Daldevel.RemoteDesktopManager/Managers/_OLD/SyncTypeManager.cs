/*
 * Keeps a registry of sync descriptors and runs them against Sync connections, then applies what
 * they report back to the data source. A connection is matched to a descriptor by sync type plus a
 * case-insensitive subtype. The sync itself runs in a background task, and its deletions, moves
 * and additions are applied through ThreadManager.Invoke inside one data source batch.
 * SyncConnections, filled by SetSyncConnections, is the shared list that gates manual syncs and
 * decides which ids get a cached sync date. Automatic runs start from Tick, which fires only once
 * until Reset is called, and from the refresh timer handler.
 */
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Manages all available Connections Types that can be synchronized.
    /// </summary>
    public static class SyncTypeManager
    {
        /// <summary>
        /// Filled only by InitSyncType. Both Find overloads scan it in insertion order, and the
        /// first match wins.
        /// </summary>
        private static readonly List<SyncTypeDescriptor> _descriptors = new List<SyncTypeDescriptor>();

        static SyncTypeManager()
        {
            // The static constructor runs before any member is used, so Descriptors and Find
            // always see the registered descriptor.
            InitSyncType();
        }

        /// <summary>
        /// Contain the value of the Synchonizer that are currently running.
        /// </summary>
        private static readonly List<KeyValuePair<Guid, DateTime>> _syncCache = new List<KeyValuePair<Guid, DateTime>>();

        /// <summary>
        /// Number of seconds since last automatic refresh.
        /// Reset before start of synchronization.
        /// </summary>
        private static int _secondsSinceAutomaticRefresh;

        /// <summary>
        /// Set to true by Tick when it launches SynchronizeAll. This blocks later launches from
        /// Tick until Reset sets it back to false.
        /// </summary>
        private static bool _canStartSynchronization;
        /// <summary>
        /// Counts Tick calls and is set back to zero once it passes 30, so a launch attempt happens
        /// on every 31st call.
        /// </summary>
        private static int _tickCount = 0;
        /// <summary>
        /// Raised and lowered by Run around each descriptor sync, so it counts syncs currently
        /// inside a descriptor.
        /// </summary>
        private static int _synchronizerCount = 0;

        /// <summary>
        /// List of all connection types descriptors.
        /// </summary>
        public static SyncTypeDescriptor[] Descriptors
        {
            // Returns a new array, so callers cannot add or remove registered descriptors.
            get { return _descriptors.ToArray(); }
        }

        /// <summary>
        /// Contain the number of Synchornizer that are running in background.
        /// </summary>
        public static int RunningSynchronizerCount
        {
            get { return _synchronizerCount; }
            set { _synchronizerCount = value; }
        }

        /// <summary>
        /// Contain all the connection that need to auto sync.
        /// </summary>
        public static List<Connection> SyncConnections { get; private set; } = new List<Connection>();

        /// <summary>
        /// Gets the timer used to manage automatic synchronization refresh
        /// </summary>
        public static Timer TimerForceRefresh { get; set; }

        private static void InitSyncType()
        {
            // This is the only descriptor registered, so Find returns either this instance or
            // null.
            _descriptors.Add(new EC2SyncDescriptor()); // ConnectionTypeDescriptor for SyncConnectionType.EC2
        }

        /// <summary>
        /// Find a SyncTypeDescriptor by Connection
        /// </summary>
        /// <param name="connection"> The Connection </param>
        /// <returns></returns>
        public static SyncTypeDescriptor Find(Business.Connection connection)
        {
            // A null connection or one that is not of type Sync gives null instead of throwing.
            if (connection == null)
                return null;

            if (connection.ConnectionType != ConnectionType.Sync)
                return null;

            foreach (SyncTypeDescriptor item in _descriptors)
            {
                // Both subtypes go through NullToEmpty and ToUpper, so a null subtype matches an
                // empty one and "abc" matches "ABC". The subtype is read from the connection's
                // Document here, while Run passes Sync.ConnectionSubType to the other overload.
                if (item.ConnectionType == connection.Sync.SyncType && StringUtils.NullToEmpty(item.SubType).ToUpper() == StringUtils.NullToEmpty(connection.Document.ConnectionSubType).ToUpper())
                {
                    return item;
                }
            }

            return null;
        }

        /// <summary>
        /// Find a SyncTypeDescriptor by Connection Type
        /// </summary>
        /// <param name="connectionType"> The synchronization type </param>
        /// <param name="connectionSubType"></param>
        /// <returns></returns>
        public static SyncTypeDescriptor Find(SyncConnectionType connectionType, string connectionSubType)
        {
            // Same matching rule as the connection overload: equal type and upper-cased subtypes,
            // with null treated as empty.
            foreach (SyncTypeDescriptor item in _descriptors)
            {
                if (item.ConnectionType == connectionType && StringUtils.NullToEmpty(item.SubType).ToUpper() == StringUtils.NullToEmpty(connectionSubType).ToUpper())
                {
                    return item;
                }
            }

            return null;
        }

        /// <summary>
        /// Get the last sync date of a synced Connection
        /// </summary>
        /// <param name="connectionId">The Connection id</param>
        /// <returns></returns>
        public static DateTime? GetLastSynchronizationDate(Guid connectionId)
        {
            // UpdateCacheSyncDate keeps at most one entry per id, so the first match is the only
            // one. The result is null for a connection that has not started a sync since the cache
            // was created.
            foreach (KeyValuePair<Guid, DateTime> kvp in _syncCache)
            {
                if (kvp.Key != connectionId)
                    continue;
                return kvp.Value;
            }

            return null;
        }

        public static string GetTypeID(SyncConnectionType connectionType, string connectionSubType)
        {
            // The enum name gets a "Sync" prefix, and the subtype is appended only when it is not
            // null or empty. For example, a type named T with subtype "A" gives "SyncTA", and with
            // no subtype gives "SyncT".
            if (string.IsNullOrEmpty(connectionSubType))
                return "Sync" + connectionType;
            return "Sync" + connectionType + connectionSubType;
        }

        public static SyncConnectionLog ProcessResult(SyncConnectionResult result)
        {
            // The result is applied only when every expected task completed, at least one action
            // exists, and the result still belongs to the current data source and repository. A
            // result from a sync started before a data source or repository switch is dropped, and
            // null is returned.
            if (result.TaskCount == result.CompletedTaskCount &&
                result.Actions.Length > 0 && RepositoryManager.IsCurrentRepository(result.DataSourceId, result.RepositoryId))
            {
                SyncConnectionLog log = new SyncConnectionLog();
                ThreadManager.Invoke(() =>
                {
                    // BeginBatch is paired with EndBatch in the finally block, so an exception in
                    // any action still closes the batch before it propagates.
                    DataSourceManager.DataSource.BeginBatch();

                    try
                    {
                        // Within each action, deletions are handled first, then moves, then
                        // additions.
                        foreach (SyncConnectionAction action in result.Actions)
                        {
                            foreach (Connection item in action.DeletedConnections)
                            {
                                // A top-level connection is deleted directly. A child is removed
                                // from its parent, and the parent is saved without it.
                                if (item.Parent == null)
                                {
                                    ConnectionManager.DeleteConnection(ConnectionManager.DataSource, item);
                                }
                                else
                                {
                                    Connection parent = item.Parent;
                                    parent.RemoveChild(item);
                                    ConnectionManager.SaveConnection(ConnectionManager.DataSource, parent);
                                }

                                string logMessage = string.Format(BusinessResources.LogMessage_SyncDeletedConnectionX, item.NameExpanded);

                                LogManager.LogConnectionInformation(action.Source, logMessage);
                                log.AddMessage(logMessage);
                            }

                            foreach (Connection item in action.MovedConnections)
                            {
                                Connection parent = item.Parent;

                                if (parent != null)
                                {
                                    // Sub-connections are unparented first, and then the item is
                                    // detached and the parent is saved. The item is then moved to
                                    // the mismatch destination group with an empty CreationSource
                                    // and saved on its own.
                                    ActionService.UnParentSubConnections(item.ToSingleArray());
                                    parent.RemoveChild(item);
                                    ConnectionManager.SaveConnection(ConnectionManager.DataSource, parent);
                                }

                                item.Group = action.Source.Sync.EntryMismatchDestinationGroup;
                                item.CreationSource = string.Empty;
                                ConnectionManager.SaveConnection(ConnectionManager.DataSource, item);

                                string logMessage = string.Format(BusinessResources.LogMessage_SyncMovedConnectionXToY, item.NameExpanded, action.Source.Sync.EntryMismatchDestinationGroup);

                                LogManager.LogConnectionInformation(action.Source, logMessage);
                                log.AddMessage(logMessage);
                            }

                            foreach (Connection item in action.NewConnections)
                            {
                                // New connections are added to DataSourceManager.DataSource, and
                                // each addition is logged on the source connection and collected
                                // in the returned log.
                                ConnectionManager.AddConnection(DataSourceManager.DataSource, item, false);
                                string logMessage = string.Format(BusinessResources.LogMessage_SyncAddedConnectionX, item.NameExpanded);

                                LogManager.LogConnectionInformation(action.Source, logMessage);
                                log.AddMessage(logMessage);
                            }
                        }
                    }
                    finally
                    {
                        DataSourceManager.DataSource.EndBatch();
                    }

                    // The view is refreshed once per applied result, after the batch has ended.
                    UIService.RefreshView();
                });
                return log;
            }

            // Null means nothing was applied. Synchronize shows no message in that case.
            return null;
        }

        /// <summary>
        /// Reset the SyncTypeManager so it can run a full synchronization again.
        /// </summary>
        public static void Reset()
        {
            // After this, the next Tick that passes 30 starts SynchronizeAll again.
            _canStartSynchronization = false;
        }

        public static void SetSyncConnections(List<Connection> list)
        {
            // The list is cleared first, so a null argument or a failure leaves it empty. Only
            // connections of type Sync are kept. If the filter throws, for example on a null
            // element, AddRange is never reached and the error is only logged at debug level.
            SyncConnections.Clear();
            if (list == null)
                return;
            try
            {
                SyncConnections.AddRange(list.Where(c => c.ConnectionType == ConnectionType.Sync).ToList());
            }
            catch (Exception e)
            {
                LogManager.LogDebug(e);
            }
        }

        /// <summary>
        /// Start the synchronization of a specific connection.
        /// </summary>
        /// <param name="connection">The connection to synchronize.</param>
        public static void Synchronize(Connection connection)
        {
            // Checks run in this order: edition support, then administrator or the
            // non-administrator setting, then a non-empty SyncConnections while online. The passed
            // connection itself does not have to be in SyncConnections.
            if (!PreferenceHelper.IsSynchronizationSupported)
            {
                PreferenceHelper.ShowInformationMessage(MsgResources.SynchronizationIsOnlySupportedInTheEnterpriseEdition);
                return;
            }

            if (!SecurityManager.IsAdministrator)
            {
                if (!ConnectionManager.DataSourceSettings.EnableSynchronizationByNonAdministrators)
                {
                    UIService.ShowErrorMessage(MsgResources.SynchronizationCanOnlyBeStartedByAnAdministrator);
                    return;
                }
            }

            if (SyncConnections.Count == 0 || OfflineManager.IsOffline)
            {
                return;
            }

            // The result expects one task, and ProcessResult applies it only once
            // CompletedTaskCount equals that count.
            SyncConnectionResult result = new SyncConnectionResult(1, DataSourceManager.DataSourceID, RepositoryManager.RepositoryID);

            // ignoredisable is true, so a manual sync runs even when AutomaticSync is off for the
            // connection.
            Task task = new Task(() => Run(result, connection, true));

            // With the default ContinueWith options, this continuation runs after Run finishes,
            // whether it succeeded or threw. The application may exit here when CloseOnDisconnnect
            // is set and no embedded connections remain, before any message is shown.
            Task continueWithTask = task.ContinueWith(t =>
            {
                SyncConnectionLog log = ProcessResult(result);

                if (AutoOpenManager.CloseOnDisconnnect)
                {
                    if (EmbeddedViewService.ConnectionCount == 0)
                    {
                        UIService.ExitApplication();
                    }
                }

                if (log == null)
                {
                    return;
                }

                // An empty log message shows NoNewComputerFound. Otherwise the log is shown. Both
                // cases are skipped for silent connections.
                if (string.IsNullOrEmpty(log.Message))
                {
                    if (!connection.Sync.IsSilent)
                    {
                        UIService.ShowMessage(MsgResources.NoNewComputerFound);
                    }
                }
                else
                {
                    if (connection.Sync.IsSilent)
                    {
                        return;
                    }
                    UIService.ShowMessage(log.Message);
                }
            });

            // The task is started only after the continuation has been attached.
            task.Start();
        }

        /// <summary>
        /// Start the synchronization of all connection available.
        /// </summary>
        public static void SynchronizeAll()
        {
            // Unlike Synchronize, this requires administrator rights regardless of the data source
            // setting, and it returns without any message.
            if (!SecurityManager.IsAdministrator || (!PreferenceHelper.IsSynchronizationSupported || OfflineManager.IsOffline))
            {
                return;
            }

            Connection[] arrayOfConnectionToSync = SyncConnections.ToArray();

            if (arrayOfConnectionToSync.Length == 0)
                return;

            // The background loop works on Clone(false) results made on the calling thread, not on
            // the SyncConnections entries themselves.
            Connection[] clone = new Connection[arrayOfConnectionToSync.Length];

            for (int i = 0; i < clone.Length; i++)
            {
                clone[i] = arrayOfConnectionToSync[i].Clone(false);
            }

            Task.Factory.StartNew(() =>
            {
                // These ids are read once, so every result in this run is checked against the same
                // data source and repository.
                string dataSourceId = DataSourceManager.DataSourceID;
                string repositoryId = RepositoryManager.RepositoryID;

                foreach (Connection connection in clone)
                {
                    SyncConnectionResult result = new SyncConnectionResult(1, dataSourceId, repositoryId);
                    // Connections are processed one after another with ignoredisable false, so
                    // only those with AutomaticSync run. Each log returned by ProcessResult is
                    // discarded.
                    Run(result, connection, false);
                    ProcessResult(result);
                }
            });
        }

        /// <summary>
        /// Automatically start the synchronization of all connection available,
        /// once enough ticks have elapsed and until the next reset.
        /// </summary>
        public static void Tick()
        {
            // Starting from zero, the 31st call makes the count 31, which is greater than 30. The
            // count resets, and SynchronizeAll starts only if no launch has happened since the
            // last Reset.
            _tickCount++;

            if (_tickCount > 30)
            {
                _tickCount = 0;

                if (!_canStartSynchronization)
                {
                    _canStartSynchronization = true;
                    SynchronizeAll();
                }
            }
        }

        private static void Run(SyncConnectionResult result, Connection item, bool ignoredisable)
        {
            // Returning early leaves result untouched, so ProcessResult will not apply it unless
            // its counts were already complete.
            if (item == null)
            {
                return;
            }

            // The global option disables every sync, including manual ones.
            if (!OptionManager.Options.SynchronizerEnableExecution)
                return;

            if (!ignoredisable)
            {
                if (!item.Sync.AutomaticSync)
                {
                    return;
                }
            }

            // A missing descriptor means the connection is skipped without touching the counter or
            // the cache.
            SyncTypeDescriptor typeDescriptor = Find(item.Sync.SyncType, item.Sync.ConnectionSubType);

            if (typeDescriptor == null)
            {
                return;
            }

            // The counter is raised only after all checks pass and is lowered in finally, so a
            // throwing descriptor still leaves it balanced.
            RunningSynchronizerCount++;

            try
            {
                // The cached date is taken before the descriptor runs, so it records when the sync
                // started, not when it finished.
                UpdateCacheSyncDate(item);
                typeDescriptor.Sync(result, item);

            }
            finally
            {
                RunningSynchronizerCount--;
            }
        }

        private static void UpdateCacheSyncDate(Connection item)
        {
            // A date is recorded only for ids present in SyncConnections. Any older entry is
            // removed first, which keeps one entry per id.
            foreach (Connection syncConnection in SyncConnections)
            {
                if (syncConnection.ID != item.ID)
                    continue;

                if (_syncCache.Any(c => c.Key == item.ID))
                {
                    _syncCache.Remove(_syncCache.FirstOrDefault(c => c.Key == item.ID));
                }

                _syncCache.Add(new KeyValuePair<Guid, DateTime>(item.ID, DateTime.Now));
            }
        }

        /// <summary>
        /// Each call adds one to the counter, and the threshold is the option in minutes times 60.
        /// For example, a value of 5 starts SynchronizeAll on the 300th call. Turning the option
        /// off resets the counter, so the countdown starts over when it is turned back on.
        /// </summary>
        private static void TimerForceRefreshOnTimedEvent(object sender, EventArgs e)
        {
            if (!OptionManager.Options.SynchronizerForceAutomaticRefresh)
            {
                _secondsSinceAutomaticRefresh = 0;
                return;
            }

            _secondsSinceAutomaticRefresh++;
            if (_secondsSinceAutomaticRefresh >= OptionManager.Options.SynchronizerAutomaticRefreshTimer * 60)
            {
                _secondsSinceAutomaticRefresh = 0;
                SynchronizeAll();
            }
        }
    }
}
