/*
 * Runs the per-connection event hooks around a remote connection's lifecycle: an optional prompt
 * at init, a configured before-connect action with optional Wake-on-LAN and port probing, and an
 * after-connect action followed by a delayed typing macro. Each step is driven by the Events
 * settings of the Connection passed in. The public methods that return bool use false to stop or
 * report failure, and a null connection always yields false. The typing macro is deferred on a
 * one-shot System.Timers timer that carries the connection, so it runs from the timer's Elapsed
 * handler after the initial delay.
 */
using System.Timers;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class EventManager
    {
        /// <summary>
        /// Execute the BeforeConnectionPromptMessage if configured
        /// </summary>
        /// <param name="events"></param>
        /// <returns>true if prompt is confirmed or disable</returns>
        public static bool PromptBeforeConnectionMessage(ConnectionEvents events)
        {
            // A null or empty message means no prompt is configured, so the caller proceeds
            // without asking.
            if (string.IsNullOrEmpty(events.BeforeConnectionPromptMessage))
            {
                return true;
            }
            return UIService.PromptBeforeConnectionMessage(events);
        }

        public static bool ExecuteOnAfterConnect(Connection connection)
        {
            if (connection == null)
            {
                return false;
            }

            // The after-connect event's result is ignored, so this method reports success either
            // way; the typing macro is scheduled only when it is enabled.
            ExecuteOnConnectionEvents(connection.Events.GetAfterConnectEvent(), connection);

            if (!connection.Events.AfterConnectionTypingMacroEnabled)
            {
                return true;
            }

            ExecuteTypingMacro(connection);
            return true;
        }

        public static bool ExecuteOnBeforeConnect(Connection connection)
        {
            if (connection == null)
            {
                return false;
            }

            // The event result is kept and returned at the end, but a failed power-on step returns
            // false first. A null before-connect event also makes the method return false.
            var eventResult = ExecuteOnConnectionEvents(connection.Events.GetBeforeConnectEvent(false), connection);

            switch (connection.Events.BeforeConnectionPowerOnMode)
            {
                case BeforeConnectionPowerOnMode.None:
                    {
                        break;
                    }
                case BeforeConnectionPowerOnMode.WakeOnLan:
                    {
                        // If waking the host fails, the user is told and connecting stops without
                        // probing the host.
                        if (!PingManager.WakeUp(connection))
                        {
                            UIService.ShowErrorMessage(MsgResources.WakeOnLANFailedPleaseVerifyYourSettings, false);
                            return false;
                        }

                        // An explicit port wins; a zero or negative port falls back to the default
                        // port for the connection.
                        var port = connection.HostPort > 0 ? connection.HostPort : PortScanHelper.GetDefaultPort(connection);

                        var res = false;

                        UIService.ShowWaitProgress(string.Format(MsgResources.TryingToReachHostOnPortX, port), () =>
                        {
                            int count = 0;

                            // Because count starts at 0 and is compared with <=, the loop makes up
                            // to RetryCount + 1 scans, stopping early on the first success. For
                            // example, a retry count of 2 allows three scans. res is shared with
                            // this lambda and is checked below to decide whether to abort.
                            while (!res && count <= connection.Events.BeforeConnectionWOLRetryCount)
                            {
                                count += 1;
                                res = PingManager.ExecutePortScan(connection.Host, port, connection.Events.BeforeConnectionWOLPortScanTimeout);
                            }
                        }, null);

                        if (!res)
                        {
                            UIService.ShowErrorMessage(string.Format(MsgResources.TheHostIsUnreachableOnPortX, port), false);
                            return false;
                        }
                        break;
                    }
            }

            return eventResult;
        }

        public static bool ExecuteOnConnectionInit(Connection connection)
        {
            if (connection == null)
            {
                return false;
            }

            // When the prompt is set to appear late, it is not shown at this stage and init
            // succeeds.
            if (!connection.Events.BeforeConnectionPromptMessageLate)
            {
                return PromptBeforeConnectionMessage(connection.Events);
            }
            return true;
        }

        private static bool ExecuteOnConnectionEvents(ConnectionEventInfo connectionventInfo, Connection connection)
        {
            // Null event info is the only case that returns false; every configured type,
            // including None, returns true whatever the action did.
            if (connectionventInfo == null)
            {
                return false;
            }

            switch (connectionventInfo.EventType)
            {
                case ConnectionEventType.None:
                    break;
                case ConnectionEventType.CommandLine:
                    // CommandLine and Script differ only in which string is run; both use the same
                    // working-directory, wait, timeout and pause settings.
                    connectionventInfo.CommandLine.RunCommandLine(connectionventInfo.UseDefaultWorkingDirectory, null, connectionventInfo.WaitForExit, connectionventInfo.Timeout, true, connectionventInfo.Pause);
                    break;
                case ConnectionEventType.Script:
                    connectionventInfo.ScriptFileName.RunCommandLine(connectionventInfo.UseDefaultWorkingDirectory, null, connectionventInfo.WaitForExit, connectionventInfo.Timeout, true, connectionventInfo.Pause);
                    break;
                case ConnectionEventType.Prompt:
                    if (!string.IsNullOrEmpty(connectionventInfo.PromptMessage))
                    {
                        UIService.ShowMessage(connectionventInfo.PromptMessage);
                    }
                    break;
                case ConnectionEventType.MacroFile:
                    // The macro is looked up by its stored connection ID and run against the
                    // current connection with the dialog displayer forced off.
                    var macroConnection = ConnectionManager.FindConnection(connectionventInfo.MacroScriptConnectionID);
                    ActionService.ExecuteMacroScript(connection, macroConnection, ExecuteMacroScriptMode.ForceDialogDisplayerOff);
                    break;
                case ConnectionEventType.CopyToClipboard:
                    // Variables in the clipboard text are expanded before copying.
                    ClipboardManager.Copy(connectionventInfo.CopyToClipboard.ExpandVariables(), false);
                    break;
            }
            return true;
        }

        public static void ExecuteTypingMacro(Connection connection)
        {
            // Scheduling is skipped when the selected mode has nothing to run: no macro text for
            // Inline, or no macro ID for Script.
            if (connection.Events.AfterConnectionMode == AfterConnectionMacroMode.Inline)
            {
                if (string.IsNullOrEmpty(connection.Events.AfterConnectionTypingMacro))
                {
                    return;
                }
            }

            if (connection.Events.AfterConnectionMode == AfterConnectionMacroMode.Script)
            {
                if (string.IsNullOrEmpty(connection.Events.AfterConnectionTypingMacroID))
                {
                    return;
                }
            }
            
            // The interval adds a fixed 500 ms to the configured delay in seconds; a delay of 3
            // gives 3500 ms.
            var poc = new ProtectedOperationTimer(connection)
            {
                Interval = 500 + (connection.Events.AfterConnectionTypingMacroInitialDelay * 1000)
            };

            poc.Elapsed += delegate(object sender, ElapsedEventArgs args)
                {
                    var timer = sender as Timer;
                    // System.Timers.Timer repeats by default, so stopping it first makes the
                    // handler fire once per scheduling.
                    timer.Stop();
                    var pt = timer as ProtectedOperationTimer;
                    if (pt == null)
                        return;

                    // The mode is read again when the timer fires, so a change made during the
                    // delay takes effect.
                    AfterConnectionMacroMode mode = pt.TheConnection.Events.AfterConnectionMode;

                    if (mode == AfterConnectionMacroMode.Script)
                    {
                        // The macro connection is found by AfterConnectionTypingMacroID and typed
                        // into the target connection carried by the timer.
                        ActionService.ExecuteTypingMacro(ConnectionManager.FindConnection(pt.TheConnection.Events.AfterConnectionTypingMacroID), ExecuteMacroScriptMode.ForceDialogDisplayerOff, pt.TheConnection);
                    }
                };

            poc.Start();
        }

        /// <summary>
        /// Timer subclass that carries the connection into the Elapsed handler, which gets it back
        /// by casting the sender.
        /// </summary>
        private class ProtectedOperationTimer : Timer
        {
            private readonly Connection m_connection;

            public ProtectedOperationTimer(Connection conn)
            {
                m_connection = conn;
            }

            public Connection TheConnection
            {
                get { return m_connection; }
            }
        }
    }
}
