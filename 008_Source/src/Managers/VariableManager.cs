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
        /// Replaces the entry variables ($NAME$, $HOST$, $PORT$, $USERNAME$, $DOMAIN$, $GROUP$) in a value with the
        /// entry's own values, XML-escaped when the value is XML, then the environment variables.
        /// </summary>
        public static string ReplaceVariables(string value, Business.Connection connection, int level = 0, bool xmlEncode = false)
        {
            if (string.IsNullOrEmpty(value) || connection == null)
            {
                return value;
            }

            var values = new System.Collections.Generic.Dictionary<string, string>
            {
                { "$NAME$", connection.Name },
                { "$HOST$", connection.Url },
                { "$PORT$", connection.HostPort > 0 ? connection.HostPort.ToString() : string.Empty },
                { "$USERNAME$", connection.UserName },
                { "$DOMAIN$", connection.HostDomain },
                { "$GROUP$", connection.Group },
            };

            foreach (var pair in values)
            {
                string replacement = pair.Value ?? string.Empty;
                if (xmlEncode)
                {
                    replacement = System.Security.SecurityElement.Escape(replacement);
                }

                value = value.Replace(pair.Key, replacement);
            }

            return ExpandEnvironmentVariables(value);
        }

        /// <summary>
        /// Replaces, in the serialized credentials an entry uses, the variables of that entry (the owner).
        /// </summary>
        public static string ResolveLinkedOwnerVariables(string value, Business.Connection owner)
        {
            return owner == null ? value : ReplaceVariables(value, owner, 0, true);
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
