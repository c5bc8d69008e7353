using System;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Results;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The check-out states of the entries of the current data source and the rules they are held to.
    /// </summary>
    public static class ConnectionStateManager
    {
        public static ConnectionStateInformation[] ConnectionStateInformations { get; private set; }

        public static void RefreshConnectionStates()
        {
            var dataSource = ConnectionManager.DataSource;
            ConnectionStateInformations = dataSource != null && dataSource.State.IsSupported ? dataSource.State.GetAllConnectionStates() : null;
        }

        public static bool IsAllowedOffline(Connection connection)
        {
            return connection.Security.AllowOffline != AllowOffline.Disabled;
        }

        public static bool IsCheckOutRequired(Connection connection)
        {
            return connection.Security.CheckOutMode == CheckOutMode.Required || IsAutomaticCheckOut(connection);
        }

        public static bool IsAutomaticCheckOut(Connection connection)
        {
            return connection.Security.CheckOutMode == CheckOutMode.Automatic;
        }

        public static bool IsCheckedOutByOtherUser(ConnectionStateInformationDetail state)
        {
            return state != null && state.State == ConnectionStateType.CheckedOut
                && !string.Equals(state.CreationLoggedUserName, SecurityManager.CurrentLoggedUserName, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Whether the entry needs no check-out, or is checked out by the current user.
        /// </summary>
        public static bool IsRequiredCheckOutFulfilled(Connection connection)
        {
            if (!IsCheckOutRequired(connection))
            {
                return true;
            }

            var state = ConnectionManager.DataSource.State.GetCheckOut(connection.ID.ToString());
            return state != null && state.State == ConnectionStateType.CheckedOut && !IsCheckedOutByOtherUser(state);
        }

        /// <summary>
        /// Whether the entry holds a state taken on another machine.
        /// </summary>
        public static bool IsRunningElsewhere(Connection connection)
        {
            return ConnectionStateInformations != null && ConnectionStateInformations.Any(s => s.ConnectionID == connection.ID
                && !string.IsNullOrEmpty(s.MachineName) && !string.Equals(s.MachineName, Environment.MachineName, StringComparison.OrdinalIgnoreCase));
        }
    }
}
