using Daldevel.RemoteDesktopManager.Business;
using System;
using System.Collections.Generic;
using System.Linq;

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
                .Replace(HostWithoutDomainVariable, text(GetHostWithoutDomain(connection.Host)))
                .Replace("$NAME$", text(connection.Name))
                .Replace("$USERNAME$", text(connection.HostUserName))
                .Replace("$DOMAIN$", text(connection.HostDomain))
                .Replace("$GROUP$", text(connection.GroupMain));
            return ExpandEnvironmentVariables(value);
        }

        public static string FormatAddhoc(string value, bool escape, Connection connection, int depth = 0)
        {
            return ReplaceVariables(value, connection);
        }

        /// <summary>
        /// A copy of the entry with its variables replaced in the host.
        /// </summary>
        public static Connection ApplyVariables(bool escape, bool keepPassword, Connection connection, int depth = 0)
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

        public static string ExpandVariables(this string value)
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

        /// <summary>
        /// The host of the group that holds the entry.
        /// </summary>
        public const string HostParentVariable = "$PARENT_HOST$";

        /// <summary>
        /// The name of the computer an import creates an entry for.
        /// </summary>
        public const string ImportComputerVariable = "$COMPUTER$";

        public static VariableDefinition[] Variables => new[]
        {
            new VariableDefinition(HostVariable, "The entry's host"),
            new VariableDefinition(HostWithoutDomainVariable, "The entry's host without its domain"),
            new VariableDefinition("$NAME$", "The entry's name"),
            new VariableDefinition("$USERNAME$", "The entry's user name"),
            new VariableDefinition("$DOMAIN$", "The entry's domain"),
            new VariableDefinition("$GROUP$", "The entry's group"),
            new VariableDefinition(HostParentVariable, "The host of the entry's group")
        };

        public static EnvironmentVariableDefinition[] EnvironmentVariables => Environment.GetEnvironmentVariables().Keys.Cast<string>()
            .OrderBy(k => k, StringComparer.OrdinalIgnoreCase)
            .Select(k => new EnvironmentVariableDefinition("%" + k + "%", Environment.GetEnvironmentVariable(k)))
            .ToArray();

        public static Dictionary<string, string> GetDefaultVariables()
        {
            return Variables.Where(v => v.Name != HostParentVariable).ToDictionary(v => v.Name, v => v.Description);
        }

        public static Dictionary<string, string> GetParentVariables()
        {
            return Variables.Where(v => v.Name == HostParentVariable).ToDictionary(v => v.Name, v => v.Description);
        }

        public static string FormatGlobal(string value)
        {
            return ExpandEnvironmentVariables(value);
        }

        /// <summary>
        /// Replaces the entry variables in an address, each value escaped for the address.
        /// </summary>
        public static string FormatUri(string value, Connection connection)
        {
            if (string.IsNullOrEmpty(value) || connection == null)
            {
                return value;
            }

            Func<string, string> uri = v => Uri.EscapeDataString(v ?? string.Empty);
            return value.Replace(HostVariable, uri(connection.Host))
                .Replace(HostWithoutDomainVariable, uri(GetHostWithoutDomain(connection.Host)))
                .Replace("$NAME$", uri(connection.Name))
                .Replace("$USERNAME$", uri(connection.HostUserName))
                .Replace("$DOMAIN$", uri(connection.HostDomain))
                .Replace("$GROUP$", uri(connection.GroupMain));
        }

        public static string ReplaceVariables(string value, bool isUri, bool isAddhoc, Connection connection)
        {
            value = ReplaceParentVariables(value, connection, isAddhoc);
            return isUri ? FormatUri(value, connection) : ReplaceVariables(value, connection);
        }

        /// <summary>
        /// Replaces the host of the entry's group (the group entry of the same name in the selected data source).
        /// </summary>
        public static string ReplaceParentVariables(string value, Connection connection, bool isAddhoc)
        {
            if (string.IsNullOrEmpty(value) || connection == null || value.IndexOf(HostParentVariable, StringComparison.Ordinal) < 0)
            {
                return value;
            }

            var parent = string.IsNullOrEmpty(connection.Group) ? null : ConnectionManager.FindConnectionGroup(connection.Group, true);
            return value.Replace(HostParentVariable, parent?.Host ?? string.Empty);
        }

        public static bool HasImportVariables(string value)
        {
            return !string.IsNullOrEmpty(value) && value.IndexOf(ImportComputerVariable, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        public static string ReplaceImportVariables(string value, string computer)
        {
            return HasImportVariables(value)
                ? System.Text.RegularExpressions.Regex.Replace(value, System.Text.RegularExpressions.Regex.Escape(ImportComputerVariable), (computer ?? string.Empty).Replace("$", "$$"), System.Text.RegularExpressions.RegexOptions.IgnoreCase)
                : value;
        }
    }
}
