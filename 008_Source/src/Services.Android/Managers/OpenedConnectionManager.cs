/*
 * Keeps a process-wide list of watchers for open connections and a 5-second timer that polls them,
 * dropping watchers whose results report closed, logging each close through the add-on's log mode,
 * and offering to close a VPN that was opened alongside. Adding a watcher records it, remembers a
 * clone of its connection, maps its result ID to a SessionID, restarts the timer and broadcasts an
 * opened action. Closing by session closes and removes matching watchers and broadcasts a closed
 * action, while VPN connections go to VPNManager instead. The query methods scan the same list,
 * which the timer thread also changes. Terminate stops polling and logs what is still open.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Timers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using RemoteDesktopManager.AddOn;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class OpenedConnectionManager
    {
        #region Fields

        /// <summary>
        /// Category and action strings passed to BroadcastManagerUtils.SendBroadcast; the reconnect
        /// action is not sent anywhere in this class.
        /// </summary>
        public static string BroadcastActionConnectionClosed = "CONNECTION_CLOSED";
        public static string BroadcastActionConnectionOpened = "CONNECTION_OPENED";
        public static string BroadcastActionConnectionReconnect = "CONNECTION_RECONNECT";
        public static string BroadcastCategoryConnectionOperation = "CONNECTION_OPERATION";

        /// <summary>
        /// Shared between callers and the timer thread; adding, closing by session, the
        /// OpenedConnections snapshot and the update pass take OpenedConnectionLocker before
        /// touching it.
        /// </summary>
        private readonly static List<ConnectionWatcher> OpenedConnectionWatchers = new List<ConnectionWatcher>();
        private readonly static object OpenedConnectionLocker = new object();

        /// <summary>
        /// Keys are result IDs as strings, values the SessionID of that result's connection.
        /// Nothing in this class removes an entry, so a result ID can still be resolved after its
        /// connection closes.
        /// </summary>
        private readonly static Hashtable ConvertOpenedConnectionInformation = new Hashtable();

        /// <summary>
        /// This timer run only while there is any opened connections
        /// </summary>
        private readonly static Timer _timerWatcherConnections = new Timer();

        /// <summary>
        /// This variable retain the last opened connection. It is set by the AddOpenedConnection method
        /// </summary>
        private static Business.Connection _lastOpenConnection;

        #endregion

        /// <summary>
        /// Wires the timer and starts it at once, so a tick can fire before any connection exists;
        /// that tick finds an empty list, and the finally block of UpdateOpenedConnections then
        /// disables the timer until AddOpenedConnection enables it again.
        /// </summary>
        static OpenedConnectionManager()
        {
            _timerWatcherConnections.Elapsed += new ElapsedEventHandler(_timerWatcherConnections_Elapsed);
            _timerWatcherConnections.Interval = 5000;
            _timerWatcherConnections.Enabled = true;
        }

        #region Properties


        /// <summary>
        /// Reads the count without the lock, so a concurrent add or update pass can change the
        /// answer right after it is read.
        /// </summary>
        public static bool HasTrackedConnections => OpenedConnectionWatchers.Count > 0;


        /// <summary>
        /// The last opened connection. This property is modified by the AddOpenedConnection method
        /// </summary>
        public static Connection LastOpenConnection
        {
            get => _lastOpenConnection;
            private set => _lastOpenConnection = value;
        }

        /// <summary>
        /// Builds a new array under the lock, skipping watchers with a null connection or a closed
        /// result. Example: three watchers, one closed and one with a null connection, give an
        /// array of length 1.
        /// </summary>
        public static Connection[] OpenedConnections
        {
            get
            {
                lock (OpenedConnectionLocker)
                {
                    var connections = new List<Connection>();
                    foreach (var connectionWatcher in OpenedConnectionWatchers)
                    {
                        var connection = connectionWatcher.ConnectionResult.Connection;

                        if (connection != null)
                        {
                            if (!connectionWatcher.ConnectionResult.IsClosed)
                            {
                                connections.Add(connection);
                            }
                        }
                    }

                    return connections.ToArray();
                }
            }
        }
        #endregion

        #region Public method

        /// <summary>
        /// A null watcher is ignored silently, with no broadcast.
        /// </summary>
        public static void AddOpenedConnection(ConnectionWatcher connectionWatcher)
        {
            if (connectionWatcher == null)
            {
                return;
            }

            // The watcher's ConnectionResult and its Connection must be non-null here, because
            // both are dereferenced without checks.
            var con = connectionWatcher.ConnectionResult.Connection;

            LastOpenConnection = con.Clone();
            // The map is written outside OpenedConnectionLocker; the SessionID stored here is what
            // GetConnectionFromResultID later returns for this result's ID.
            ConvertOpenedConnectionInformation[connectionWatcher.ConnectionResult.ID.ToString()] = SessionID.FromConnection(con);
            lock (OpenedConnectionLocker)
            {
                OpenedConnectionWatchers.Add(connectionWatcher);
                // The timer may have been disabled by an earlier pass that found no watchers, so
                // adding one turns polling back on.
                _timerWatcherConnections.Enabled = true; //If timer is stopped restart it
            }

            // The broadcast is sent after the lock is released.
            global::Services.Android.Helpers.BroadcastManagerUtils.SendBroadcast(BroadcastCategoryConnectionOperation, BroadcastActionConnectionOpened);
        }

        /// <summary>
        /// Close the specified connection
        /// </summary>
        /// <param name="sessionID">The connection to close</param>
        public static void Close(SessionID sessionID)
        {
            // Only the connection's ID and main group are used for the lookup. A null result skips
            // the check-in and state refresh but still lets matching watchers be closed below.
            var connection = ConnectionManager.FindConnection(sessionID.ConnectionID, sessionID.ConnectionGroupMain);
            {
                if (connection != null)
                {
                    if (ConnectionStateManager.ConnectionStateInformations != null)
                    {
                        // A check-in happens only when this connection ID has a CheckedOut state
                        // entry, the checkout was automatic, and the connection belongs to the
                        // data source that is currently loaded.
                        if (ConnectionStateManager.ConnectionStateInformations.Where(c => c.ConnectionID == sessionID.ConnectionID).Where(c => c.State == ConnectionStateType.CheckedOut).ToArray().Length > 0)
                        {
                            if (ConnectionStateManager.IsAutomaticCheckOut(connection))
                            {
                                if (DataSourceManager.DataSource.ID == connection.DataSourceID)
                                {
                                    ActionService.CheckIn(connection);

                                    // no need to update since a checkin will trigger an update when server respond
                                }
                            }
                        }
                    }

                    if (ConnectionStateManager.IsRunningElsewhere(connection))
                    {
                        ConnectionStateManager.RefreshConnectionStates();
                    }
                }


                // VPN sessions return here, so they never reach the watcher removal or the closed
                // broadcast.
                if (connection != null && connection.ConnectionType == ConnectionType.VPN)
                {
                    VPNManager.CloseVPN(connection);
                    return;
                }

                bool isModified = false;
                lock (OpenedConnectionLocker)
                {
                    // Walks backward so removing an entry does not shift the ones not yet visited.
                    // Every watcher whose SessionID equals the given one is closed and removed,
                    // not just the first.
                    for (var i = OpenedConnectionWatchers.Count - 1; i >= 0; i--)
                    {
                        var connectionWatcher = OpenedConnectionWatchers[i];

                        if (object.Equals(SessionID.FromConnection(connectionWatcher.ConnectionResult.Connection), sessionID))
                        {
                            connectionWatcher.ConnectionResult.Close();
                            OpenedConnectionWatchers.Remove(connectionWatcher);
                            isModified = true;
                        }
                    }
                }

                // Listeners hear about a close only when at least one watcher was actually
                // removed.
                if (isModified)
                {
                    global::Services.Android.Helpers.BroadcastManagerUtils.SendBroadcast(BroadcastCategoryConnectionOperation, BroadcastActionConnectionClosed);
                }
            }
        }

        /// <summary>
        /// Matches on connection ID alone. The matching results are closed but stay in the list
        /// without a broadcast; the next update pass removes and logs watchers whose results report
        /// closed.
        /// </summary>
        public static void Close(Guid connectionId)
        {
            var connection = ConnectionManager.FindConnection(connectionId);
            if (connection == null)
            {
                return;
            }

            if (ConnectionStateManager.IsRunningElsewhere(connection))
            {
                ConnectionStateManager.RefreshConnectionStates();
            }

            if (connection.ConnectionType == ConnectionType.VPN)
            {
                // Before it is closed, the VPN connection goes through ConnectionManager.Prepare
                // with dependent connections skipped.
                connection = ConnectionManager.Prepare(connection, false, false, false, true, skipDependentConnections: true);
                VPNManager.CloseVPN(connection);
                return;
            }
            // This enumeration does not take OpenedConnectionLocker, unlike the session-based
            // overload.
            OpenedConnectionWatchers.Where(connectionWatcher => connectionWatcher.ConnectionResult.Connection.ID == connectionId)
                .ForEach(connectionWatcher => connectionWatcher.ConnectionResult.Close());
        }

        /// <summary>
        /// Returns true when there is nothing to close or a close was requested, and false only
        /// when an exception occurred.
        /// </summary>
        public static bool CloseProcess(Process process)
        {
            try
            {
                if (process == null)
                {
                    return true;
                }

                // Refresh discards cached process information, so HasExited and MainWindowHandle
                // reflect the current state.
                process.Refresh();

                if (!process.HasExited)
                {
                    // A process with no main window cannot be asked to close through a window
                    // message, so it is killed; otherwise CloseMainWindow only requests a close,
                    // and the method still returns true if the process ignores the request.
                    if (process.MainWindowHandle == IntPtr.Zero)
                    {
                        process.Kill();
                    }
                    else
                    {
                        process.CloseMainWindow();
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                LogManager.LogSilentError(ex);
                return false;
            }
        }

        /// <summary>
        /// Returns the first watcher whose connection has this ID, or null. It scans the list
        /// without the lock.
        /// </summary>
        public static ConnectionWatcher Find(Guid id)
        {
            foreach (var connectionWatcher in OpenedConnectionWatchers)
            {
                if (connectionWatcher.ConnectionResult.Connection.ID == id)
                {
                    return connectionWatcher;
                }
            }

            return null;
        }

        /// <summary>
        /// The ID, the connection type and the main group name must all match; only the first
        /// matching result is focused.
        /// </summary>
        public static bool Focus(Guid id, ConnectionType connectionType, string groupName)
        {
            foreach (var connectionWatcher in OpenedConnectionWatchers)
            {
                if (connectionWatcher.ConnectionResult.Connection.ID != id)
                {
                    continue;
                }

                if (connectionWatcher.ConnectionResult.Connection.ConnectionType != connectionType)
                {
                    continue;
                }

                if (connectionWatcher.ConnectionResult.Connection.GroupMain != groupName)
                {
                    continue;
                }

                connectionWatcher.ConnectionResult.Focus();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns null for a result ID that AddOpenedConnection never recorded.
        /// </summary>
        public static SessionID GetConnectionFromResultID(string resultID)
        {
            return ConvertOpenedConnectionInformation.ContainsKey(resultID) ? ConvertOpenedConnectionInformation[resultID] as SessionID : null;
        }

        /// <summary>
        /// The result follows the order of currentConnections, and for each one it includes every
        /// watcher of the requested type with the same ID. Example: input [A, A] with one matching
        /// watcher for A yields that watcher twice.
        /// </summary>
        public static ConnectionWatcher[] GetOpenedConnectionsFromConnections(Connection[] currentConnections, ConnectionType connectionType)
        {
            if (ArrayUtils.IsNullOrEmpty(currentConnections))
            {
                return new ConnectionWatcher[0];
            }

            var watchers = new List<ConnectionWatcher>();

            foreach (var baseConnection in currentConnections)
            {
                foreach (var connectionWatcher in OpenedConnectionWatchers)
                {
                    var connection = connectionWatcher.ConnectionResult.Connection;
                    if (connection.ConnectionType != connectionType)
                    {
                        continue;
                    }

                    if (connection.ID == baseConnection.ID)
                    {
                        watchers.Add(connectionWatcher);
                    }
                }
            }

            return watchers.ToArray();
        }

        /// <summary>
        /// Help function used by dependent connection
        /// </summary>
        /// <param name="parentConnection"></param>
        /// <returns></returns>
        public static bool HasOpenedSubConnection(Connection parentConnection)
        {
            // parentConnection and its Children must be non-null. Only direct children are
            // checked, because IsOpened does not recurse.
            if (parentConnection.Children.Length > 0)
            {
                foreach (var child in parentConnection.Children)
                {
                    if (IsOpened(child))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Verify if the connection is opened
        /// </summary>
        /// <param name="connection"></param>
        /// <returns>True if the connection is opened</returns>
        public static bool IsOpened(Connection connection)
        {
            if (connection == null)
            {
                return false;
            }

            // A VPN counts as opened only when adapter detection is enabled and VPNManager reports
            // it open, whatever the watcher list holds.
            if (connection.ConnectionType == ConnectionType.VPN)
            {
                return connection.VPN.UseAdapterToDetectOpened && VPNManager.IsOpened(connection);
            }

            foreach (var watcher in OpenedConnectionWatchers)
            {
                if (ConnectionManager.AreEquals(watcher.ConnectionResult.Connection, connection))
                {
                    // The first watcher that AreEquals matches decides the result. If its
                    // connection does not match this RemoteAppName, the answer is false and later
                    // watchers are not checked.
                    return (watcher.ConnectionResult.Connection.IsRemoteApp(connection.RemoteAppName));
                }
            }

            return false;
        }

        /// <summary>
        /// The first watcher with the same ID and main group decides the result, which is true only
        /// when its result is an EmbeddedConnectionResult.
        /// </summary>
        public static bool IsOpenedEmbedded(Connection connection)
        {
            if (connection == null)
            {
                return false;
            }

            foreach (var connectionWatcher in OpenedConnectionWatchers)
            {
                if (connectionWatcher.ConnectionResult.Connection.ID != connection.ID)
                {
                    continue;
                }

                if (connectionWatcher.ConnectionResult.Connection.GroupMain != connection.GroupMain)
                {
                    continue;
                }

                return connectionWatcher.ConnectionResult is EmbeddedConnectionResult;
            }

            return false;
        }

        public static void Terminate()
        {
            // Polling stops first so a timer tick cannot run alongside shutdown.
            _timerWatcherConnections.Enabled = false;
            // Watchers whose results already report closed are removed and logged here, so the
            // loop below logs only the ones still open. This call's finally block re-enables the
            // timer if any watchers remain.
            UpdateOpenedConnections();

            foreach (var connectionWatcher in OpenedConnectionWatchers)
            {
                // The comment stays null when the watcher has no result or connection.
                string comment = null;

                if (connectionWatcher.ConnectionResult != null)
                {
                    if (connectionWatcher.ConnectionResult.Connection != null)
                    {
                        comment = GetDefaultCloseComment(connectionWatcher.ConnectionResult.Connection);
                    }
                }

                RegisterConnectionLogInformations(connectionWatcher, comment);
            }
        }

        /// <summary>
        /// Copies the group, main group and name onto the first watched connection that AreEquals
        /// matches, then stops, so any later duplicates keep their old values.
        /// </summary>
        public static void UpdateConnectionInfo(Connection connection)
        {
            foreach (var connectionWatcher in OpenedConnectionWatchers)
            {
                if (ConnectionManager.AreEquals(connectionWatcher.ConnectionResult.Connection, connection))
                {
                    connectionWatcher.ConnectionResult.Connection.Group = connection.Group;
                    connectionWatcher.ConnectionResult.Connection.GroupMain = connection.GroupMain;
                    connectionWatcher.ConnectionResult.Connection.Name = connection.Name;
                    return;
                }
            }
        }

        /// <summary>
        /// Update internal connection opened handlers. Most of the time this method is call from the timer
        /// </summary>
        public static void UpdateOpenedConnections()
        {
            // Disabling the timer at the start keeps another Elapsed event from starting a second
            // pass while this one runs, for example while a VPN confirmation is waiting.
            _timerWatcherConnections.Enabled = false;

            // VPN closes are collected here and carried out after the lock is released.
            var vpnWatchersToClose = new List<ConnectionWatcher>();
            try
            {
                lock (OpenedConnectionLocker)
                {
                    // Iterates over a snapshot so watchers can be removed from the live list
                    // during the loop.
                    var openedConnections = OpenedConnectionWatchers.ToArray();

                    for (var i = openedConnections.Length - 1; i >= 0; i--)
                    {
                        if (openedConnections.Length < i)
                        {
                            return;
                        }

                        var connectionWatcher = openedConnections[i];

                        // A null entry is removed from the live list, and the pass moves on.
                        if (connectionWatcher == null)
                        {
                            OpenedConnectionWatchers.Remove(null); //Strange situation but needed once
                            continue;
                        }

                        // Only closed results are handled. Each one is removed, then logged with
                        // the close comment before any VPN handling.
                        if (connectionWatcher.ConnectionResult.IsClosed)
                        {
                            OpenedConnectionWatchers.Remove(connectionWatcher);

                            var comment = GetDefaultCloseComment(connectionWatcher.ConnectionResult.Connection);

                            RegisterConnectionLogInformations(connectionWatcher, comment);

                            #region VPN connection

                            //If the current connection has a VPN result
                            if (connectionWatcher.ConnectionResult != null)
                            {
                                // The VPN is queued only if the watcher carries a VPN result that
                                // is still marked opened.
                                if (connectionWatcher.VpnResult != null)
                                {
                                    //Verify if the VPN result is declared open
                                    if (connectionWatcher.VpnResult.Opened)
                                    {
                                        // The diagnostics are written only when debugging is
                                        // enabled. Reading HasExited can throw, so any failure
                                        // there is swallowed and cannot abort the pass.
                                        if (OptionManager.Options.DebugLevel > 0)
                                        {
                                            LogManager.LogDebug("Watcher: Opened Connection Type = " + connectionWatcher.ConnectionResult.GetType().Name, DebugLevel.Middle);
                                            LogManager.LogDebug("Watcher: IsClosed = " + connectionWatcher.ConnectionResult.IsClosed.ToString(), DebugLevel.Middle);
                                            if (connectionWatcher.ConnectionResult.Process == null)
                                            {
                                                LogManager.LogDebug("Watcher: Process = null", DebugLevel.Middle);
                                                LogManager.LogDebug("Watcher: Exiting", DebugLevel.Middle);
                                            }
                                            else
                                            {
                                                LogManager.LogDebug("Watcher: Process = ", DebugLevel.Middle);
                                                try
                                                {
                                                    LogManager.LogDebug("Watcher: HasExited = " + connectionWatcher.ConnectionResult.Process.HasExited.ToString(), DebugLevel.Middle);
                                                }
                                                catch { }
                                            }
                                            LogManager.LogDebug("Watcher: Stacktrace= " + new StackTrace(), DebugLevel.Middle);
                                        }

                                        vpnWatchersToClose.Add(connectionWatcher);
                                    }
                                }
                            }

                            #endregion
                        }
                    }
                }

                // This runs outside the lock, so a confirmation prompt does not block other code
                // waiting on OpenedConnectionLocker.
                foreach (var connectionWatcher in vpnWatchersToClose)
                {
                    var confirm = true;

                    //If the close mode for the VPN is set to ask confirmation we do it
                    if (connectionWatcher.VpnResult.CloseMode == VPNCloseMode.AskConfirmation)
                    {
                        // When asking is configured and the user declines, the VPN stays open; in
                        // every other close mode it is closed without asking.
                        confirm = UIService.ShowConfirmationMessage(string.Format(MsgResources.ConfirmCloseVPN, connectionWatcher.VpnResult.Name), false);
                    }

                    if (confirm)
                    {
                        VPNManager.CloseVPN(connectionWatcher.VpnResult);
                    }
                }
            }
            finally
            {
                lock (OpenedConnectionLocker)
                {
                    // Polling continues only while watchers remain. The finally block runs even
                    // after an exception, so the timer is never left disabled while watchers
                    // exist.
                    _timerWatcherConnections.Enabled = OpenedConnectionWatchers.Count > 0;
                }
            }
        }

        /// <summary>
        /// Writes a close record only when the add-on's mode for this connection type and subtype
        /// is AddOn; a null watcher or result writes nothing.
        /// </summary>
        private static void RegisterConnectionLogInformations(ConnectionWatcher connectionWatcher, string closeComment)
        {
            if (connectionWatcher == null || connectionWatcher.ConnectionResult == null)
            {
                return;
            }

            var connection = connectionWatcher.ConnectionResult.Connection;

            ConnectionLogCloseMode processMode;

            // Embedded results take their log mode from the add-on's custom log setting, while
            // other results use its close-process setting.
            if (connectionWatcher.ConnectionResult is EmbeddedConnectionResult)
            {
                processMode = AddOnManager.GetAddOnCustomLogProcessMode(connectionWatcher.ConnectionResult.ConnectionType, connectionWatcher.ConnectionResult.ConnectionSubType);
            }
            else
            {
                processMode = AddOnManager.GetAddOnCloseProcessMode(connectionWatcher.ConnectionResult.ConnectionType, connectionWatcher.ConnectionResult.ConnectionSubType);
            }

            if (processMode == ConnectionLogCloseMode.AddOn)
            {
                // The record carries the result ID, the data source, the repository, the
                // connection, the comment and the active time. The connection must be non-null
                // whenever the mode is AddOn.
                LogManager.LogConnectionClosed(new LogConnectionClosedInfo(connectionWatcher.ConnectionResult.ID.ToString(), connectionWatcher.ConnectionResult.DataSourceID.ToString(), connection.RepositoryID, connection, closeComment, connectionWatcher.ConnectionResult.ActiveTime));
            }
        }

        #endregion

        #region Timer events

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, so the update pass runs off
        /// the caller's thread.
        /// </summary>
        private static void _timerWatcherConnections_Elapsed(object sender, EventArgs e)
        {
            UpdateOpenedConnections();
        }

        /// <summary>
        /// Get the default close comment of the connection
        /// </summary>
        /// <param name="connection">The connection</param>
        /// <returns>Always null</returns>
        private static string GetDefaultCloseComment(Connection connection)
        {
            if (connection == null)
            {
                return null;
            }

            var promptComment = connection.Events.CloseCommentPrompt;

            return null;
        }

        #endregion
    }
}
