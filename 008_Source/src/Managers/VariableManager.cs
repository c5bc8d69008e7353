using Daldevel.RemoteDesktopManager.Business;
using System;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Expands the variables in paths and values.
    /// </summary>
    public static class VariableManager
    {
        public static string ExpandEnvironmentVariables(string value)
        {
            return string.IsNullOrEmpty(value) ? value : Environment.ExpandEnvironmentVariables(value);
        }

        /// <summary>
        /// Replaces the entry variables ($HOST$, $NAME$, $USERNAME$, $DOMAIN$, $GROUP$) and the environment variables.
        /// </summary>
        public static string ReplaceVariables(string value, Connection connection)
        {
            if (string.IsNullOrEmpty(value) || connection == null)
            {
                return ExpandEnvironmentVariables(value);
            }

            value = value.Replace("$HOST$", connection.Host ?? string.Empty)
                .Replace("$NAME$", connection.Name ?? string.Empty)
                .Replace("$USERNAME$", connection.HostUserName ?? string.Empty)
                .Replace("$DOMAIN$", connection.HostDomain ?? string.Empty)
                .Replace("$GROUP$", connection.GroupMain);
            return ExpandEnvironmentVariables(value);
        }

        public static string FormatAddhoc(string value, bool escape, Connection connection, int depth)
        {
            return ReplaceVariables(value, connection);
        }

        /// <summary>
        /// A copy of the entry with its variables replaced in the host.
        /// </summary>
        public static Connection ApplyVariables(bool escape, bool keepPassword, Connection connection, int depth)
        {
            var copy = connection.Clone(true, true);
            copy.HostUserName = connection.HostUserName;
            copy.HostPassword = connection.HostPassword;
            copy.HostDomain = connection.HostDomain;
            copy.Host = ReplaceVariables(connection.Host, connection);
            return copy;
        }
    }
}
