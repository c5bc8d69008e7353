/*
 * Decides whether a session may be opened and applies status changes chosen by the user.
 * ProcessStatus is the entry point for opening: it runs ProcessConnectionState (offline and
 * check-out rules), then ConnectionOpenIsAllowed (time-based access), then the session's own
 * status. Each blocking case shows a message and returns false. StatusEdit and StatusClick change
 * status fields on the selected connections, save each one to the current data source, and then
 * refresh the view. All of these methods read shared static state from OfflineManager,
 * DataSourceManager and SecurityManager.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Results;
using Daldevel.RemoteDesktopManager.Data;
using static Daldevel.RemoteDesktopManager.Kernel;
using System;
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class ConnectionStatusUIManager
    {
        public static bool ProcessConnectionState(Connection connection, bool requiresCheckOut = true)
        {
            // When no connection with this ID is found, none of the checks below apply and the
            // action is allowed.
            if (ConnectionManager.FindConnection(connection.ID, null) == null)
            {
                return true;
            }

            // This may be null. When it is set, each stage checks the credential entry before the
            // session itself, so the entry's warning is the one shown first.
            Connection credentialEntry = connection.GetCredentialEntryConnection();

            if (credentialEntry != null)
            {
                // The offline-permission checks come before the check-out checks. Both kinds block
                // only while OfflineManager reports offline mode.
                if (!ConnectionStateManager.IsAllowedOffline(credentialEntry))
                {
                    if (OfflineManager.IsOffline)
                    {
                        UIService.ShowWarningMessage(string.Format(MsgResources.CantDoTheSelectedActionOnASessionLinkedToTheCredentialEntryXWhileInOfflineMode, VariableManager.ReplaceVariables(credentialEntry.Name, credentialEntry)), false);

                        return false;
                    }
                }
            }

            if (!ConnectionStateManager.IsAllowedOffline(connection))
            {
                if (OfflineManager.IsOffline)
                {
                    UIService.ShowWarningMessage(string.Format(MsgResources.CantDoTheSelectedActionOnXWhileInOfflineMode, VariableManager.ReplaceVariables(connection.Name, connection)), false);

                    return false;
                }
            }

            if (credentialEntry != null)
            {
                if (ConnectionStateManager.IsCheckOutRequired(credentialEntry))
                {
                    if (OfflineManager.IsOffline)
                    {
                        UIService.ShowWarningMessage(string.Format(MsgResources.CantOpenASessionUsingTheCredentialEntryXInOfflineModeWhenACheckOutIsRequired, VariableManager.ReplaceVariables(credentialEntry.Name, credentialEntry)), false);
                        return false;
                    }
                }
            }

            if (ConnectionStateManager.IsCheckOutRequired(connection))
            {
                if (OfflineManager.IsOffline)
                {
                    UIService.ShowWarningMessage(string.Format(MsgResources.CantOpenXInOfflineModeWhenACheckOutIsRequired, VariableManager.ReplaceVariables(connection.Name, connection)), false);
                    return false;
                }
            }

            // If the data source does not support state, no check-out record can be consulted, so
            // the action proceeds.
            if (!DataSourceManager.DataSource.State.IsSupported)
            {
                return true;
            }

            if (credentialEntry != null)
            {
                // Check-out records are looked up by the ID rendered as a string, for the
                // credential entry and for the session alike.
                ConnectionStateInformationDetail entryState = ConnectionManager.DataSource.State.GetCheckOut(credentialEntry.ID.ToString());

                if (ConnectionStateManager.IsCheckedOutByOtherUser(entryState))
                {
                    UIService.ShowWarningMessage(string.Format(MsgResources.TheCredentialEntryXIsCurrentlyCheckedOutByY, VariableManager.ReplaceVariables(credentialEntry.Name, credentialEntry), entryState.CreationLoggedUserName), false);

                    return false;
                }
            }


            ConnectionStateInformationDetail connectionState = ConnectionManager.DataSource.State.GetCheckOut(connection.ID.ToString());

            if (ConnectionStateManager.IsCheckedOutByOtherUser(connectionState))
            {
                UIService.ShowWarningMessage(string.Format(MsgResources.TheSessionXIsCurrentlyCheckedOutByY, VariableManager.ReplaceVariables(connection.Name, connection), connectionState.CreationLoggedUserName), false);

                return false;
            }

            // This block runs only when the session has no check-out record. A record held by
            // another user has already returned false, so a record owned by someone else never
            // reaches here.
            if (connectionState == null)
            {
                if (credentialEntry != null)
                {
                    if (!ConnectionStateManager.IsRequiredCheckOutFulfilled(credentialEntry))
                    {
                        UIService.ShowWarningMessage(string.Format(MsgResources.TheCredentialEntryXRequiresACheckOut, VariableManager.ReplaceVariables(credentialEntry.Name, credentialEntry)), false);
                        return false;
                    }
                }

                // An automatic check-out is attempted only online and only when the caller passes
                // requiresCheckOut. The check that follows still runs, so a check-out that did not
                // succeed still blocks.
                if (ConnectionStateManager.IsAutomaticCheckOut(connection) && !OfflineManager.IsOffline && requiresCheckOut)
                {
                    ActionService.CheckOut(connection);
                }

                if (!ConnectionStateManager.IsRequiredCheckOutFulfilled(connection))
                {
                    UIService.ShowWarningMessage(string.Format(MsgResources.TheSessionXRequiresACheckOut, VariableManager.ReplaceVariables(connection.Name, connection)), false);
                    return false;
                }
            }

            return true;
        }

        public static bool ProcessStatus(Connection connection, bool requiresCheckOut = true)
        {
			// A null connection is refused before ProcessConnectionState dereferences it.
			if (connection == null) return false;

			if (ProcessConnectionState(connection, requiresCheckOut) == false)
			{
				return false;
			}
			
			if (!ConnectionOpenIsAllowed(connection))
			{
				return false;
			}

			// Fast path: with no special status at all, opening is allowed without any prompt.
			if (!ConnectionStatusManager.IsDisabled(connection) && !ConnectionStatusManager.IsLocked(connection, SecurityManager.CurrentLoggedUserName) && !ConnectionStatusManager.IsWarning(connection) && !ConnectionStatusManager.IsExpired(connection) && !ConnectionStatusManager.IsDefault(connection))
			{
				return true;
			}

			// && binds tighter than ||, so the last clause reads (message not empty && default
			// status). An expired session blocks only when the data source setting disallows use
			// after expiration. A default status prompts only when it carries a message.
			if (ConnectionStatusManager.IsDisabled(connection)
				|| ConnectionStatusManager.IsLocked(connection, SecurityManager.CurrentLoggedUserName)
				|| ConnectionStatusManager.IsWarning(connection)
				|| (ConnectionStatusManager.IsExpired(connection) && !DataSourceManager.DataSourceSettings.EnableConnectionAfterExpiration)
				|| !string.IsNullOrEmpty(connection.StatusMessage) && ConnectionStatusManager.IsDefault(connection))
			{
				string statusMessage = connection.StatusMessage;

				// If no custom message was set, the text is built from the status name, for
				// example "cannot be opened with the status" plus the status text.
				if (string.IsNullOrEmpty(statusMessage))
				{
					statusMessage = string.Format(MsgResources.ThisSessionCantBeOpenedWithTheStatus, ConnectionStatusManager.GetConnectionStatusText(connection.Status));
				}

				// The lock owner is appended on a new line so the user sees who holds the lock.
				if (ConnectionStatusManager.IsLocked(connection))
				{
					statusMessage += Environment.NewLine + MsgResources.LockedBy + connection.StatusLockedBy;
				}

				// Disabled, locked and expired statuses only warn and block. A warning status lets
				// the user continue by choosing OK. A default status with a message asks for
				// confirmation instead.
				if (!ConnectionStatusManager.IsDefault(connection))
				{
					if (!ConnectionStatusManager.IsWarning(connection))
					{
						UIService.ShowWarningMessage(statusMessage, false);
						return false;
					}

					return UIService.ShowOKCancelWarningMessage(statusMessage) == DialogResult.OK;
				}
				
				return UIService.ShowOKCancelConfirmationMessage(statusMessage);
			}

			// Reached when the session is expired but the setting allows use after expiration, or
			// when it has a default status with an empty message.
			return true;
		}

        public static void StatusEdit(Connection[] connections)
        {
            // Without an associated data source there is nowhere to save, so nothing is edited.
            if (!OfflineManager.HasAssociatedDataSource())
            {
                return;
            }

            if (ArrayUtils.IsNullOrEmpty(connections))
            {
                return;
            }

            foreach (var connection in connections)
            {
                // Vault RDP entries are skipped, and each remaining connection needs its own edit
                // permission. A separate message dialog is shown for each connection.
                if (connection.ConnectionType != ConnectionType.VaultRdpEntry)
                {
                    if (SecurityManager.EnableEdit(connection))
                    {
                       var statusMessageResult = UIService.ShowConnectionStatusMessage(connection, connection.StatusMessage);

                        // Cancelling skips only this connection and the loop moves on to the next.
                        // In StatusClick, cancelling stops the whole operation.
                        if (!statusMessageResult.Canceled)
                        {
                            connection.StatusMessage = statusMessageResult.Message;
                            ConnectionManager.SaveConnection(ConnectionManager.DataSource, connection, null, ConnectionDataSourceDestination.SpecificDataSource, true);
                        }
                    }
                }
            }

            // The view is refreshed once, after every save in the loop.
            UIService.RefreshView();
        }

        private static bool ConnectionOpenIsAllowed(Connection connection)
        {
            if (connection == null)
            {
                return false;
            }

            // Administrators bypass the time-based usage restrictions.
            if (SecurityManager.IsAdministrator)
            {
                return true;
            }

            // The check combines the session's usage settings with the data source's. Offline it
            // uses the local UTC clock; otherwise it uses the data source's current UTC time.
            bool hasAccess = TimeBasedConnectionUsageManager.HasAccess(connection.Security.ToTimeBasedUsageSettings(),
                DataSourceManager.DataSourceSettings.ToTimeBasedUsageSettings(),
                (OfflineManager.IsOffline ? DateTime.UtcNow : DataSourceManager.DataSource.CurrentUtcTime),
                OfflineManager.IsOffline);

            if (!hasAccess)
            {
                // The message uses the raw connection name without variable replacement, unlike
                // the warnings in ProcessConnectionState.
                UIService.ShowErrorMessage(string.Format(MsgResources.XCannotBeOpenedAtThisTime, connection.Name));
            }

            return hasAccess;
        }

        public static void StatusClick(ConnectionStatusDescriptor connectionStatusDescriptor, Connection[] connections)
        {
            if (!OfflineManager.HasAssociatedDataSource())
            {
                return;
            }

            if (ArrayUtils.IsNullOrEmpty(connections))
            {
                return;
            }

            // The first connection's edit permission gates the whole operation. Every connection
            // is checked again inside the loop.
            if (!SecurityManager.EnableEdit(connections[0]))
            {
                return;
            }

            if (connectionStatusDescriptor == null)
            {
                return;
            }

            string statusMessage = null;

            foreach (var connection in connections)
            {
                if (connection.ConnectionType != ConnectionType.VaultRdpEntry && SecurityManager.EnableEdit(connection))
                {
                    // Choosing the default descriptor clears the status, the message and the lock
                    // owner, and no message dialog is shown.
                    if (connectionStatusDescriptor.ID == Const.Default)
                    {
                        connection.Status = string.Empty;
                        connection.StatusMessage = string.Empty;
                        connection.StatusLockedBy = string.Empty;
                    }
                    else
                    {
                        // The message is asked for only once, for the first eligible connection,
                        // and then reused for the rest. A cancel there happens before any
                        // connection has been saved, so the method returns without saving or
                        // refreshing.
                        if (statusMessage == null)
                        {
                            var statusMessageResult = UIService.ShowConnectionStatusMessage(connection, ConnectionStatusManager.GetConnectionStatusDefaultMessage(connectionStatusDescriptor.ID));

                            if (statusMessageResult.Canceled)
                            {
                                return;
                            }

                            statusMessage = statusMessageResult.Message;
                        }

                        connection.Status = connectionStatusDescriptor.ID;
                        connection.StatusMessage = statusMessage;
                        // Only the Lock behavior records the current user as lock owner. For other
                        // statuses, StatusLockedBy keeps its existing value.
                        if (connectionStatusDescriptor.Behavior == ConnectionStatusBehavior.Lock)
                        {
                            connection.StatusLockedBy = SecurityManager.CurrentLoggedUserName;
                        }
                    }

                    // Each connection is saved as soon as it changes, so earlier saves stand even
                    // if a later one fails.
                    ConnectionManager.SaveConnection(ConnectionManager.DataSource, connection, null, ConnectionDataSourceDestination.SpecificDataSource, true); 
                }
            }

            // Refreshing after the loop shows the new status of every saved connection at once.
            UIService.RefreshView();
        }
    }
}
