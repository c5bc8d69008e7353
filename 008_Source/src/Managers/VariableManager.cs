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
            return ReplaceVariables(value, connection, 0, false);
        }

        /// <summary>
        /// Replaces the entry variables as above, each value XML-escaped when the value is XML.
        /// </summary>
        public static string ReplaceVariables(string value, Connection connection, int depth, bool xmlEncode)
        {
            if (string.IsNullOrEmpty(value) || connection == null)
            {
                return ExpandEnvironmentVariables(value);
            }

            Func<string, string> text = v => xmlEncode ? System.Security.SecurityElement.Escape(v ?? string.Empty) : v ?? string.Empty;
            value = value.Replace("$HOST$", text(connection.Host))
                .Replace("$NAME$", text(connection.Name))
                .Replace("$USERNAME$", text(connection.HostUserName))
                .Replace("$DOMAIN$", text(connection.HostDomain))
                .Replace("$GROUP$", text(connection.GroupMain));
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

        /// <summary>
        /// Replaces, in the serialized credentials an entry uses, the variables of that entry (the owner).
        /// </summary>
        public static string ResolveLinkedOwnerVariables(string value, Business.Connection owner)
        {
            return owner == null ? value : ReplaceVariables(value, owner, 0, true);
        }

        public static string ExpandVariables(string value)
        {
            return ExpandEnvironmentVariables(value);
        }

        public const string HostVariable = "$HOST$";

        public const string HostWithoutDomainVariable = "$HOST_WITHOUT_DOMAIN$";

        public const string RemoteManagementServerHostVariable = "$REMOTE_MANAGEMENT_SERVER_HOST$";

        public static string GetHostWithoutDomain(string host)
        {
            if (string.IsNullOrEmpty(host))
            {
                return host;
            }

            int index = host.IndexOf('.');
            return index > 0 ? host.Substring(0, index) : host;
        }
    }
}
