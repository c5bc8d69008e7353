/*
 * Turns a QuickConnectParameter into a connection that is opened at once, and keeps a
 * most-recent-first history of host names in OptionManager.Options.QuickConnect. QuickConnect
 * picks a connection type from the QuickConnectType string, or falls back to a supplied connection
 * or a template. It then fills in the host, name, credentials, RD gateway, port and tab title,
 * opens the connection, and finally calls Add. Add moves the host to the front of the history,
 * trims the list, and saves the options.
 */
using System;

using Daldevel.RemoteDesktopManager.Business.Connectors.Results;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

using static Daldevel.RemoteDesktopManager.Kernel;


namespace Daldevel.RemoteDesktopManager.Services.Managers
{
    public static class QuickConnectManager
    {
        public static void Add(string host)
        {
            // Null, empty or whitespace-only hosts are ignored, so the history and the options
            // file stay unchanged.
            if (string.IsNullOrEmpty(StringUtils.NullToEmpty(host).Trim()))
            { return; }

            // A QuickConnectMaxItem below 1 turns the history off entirely, and nothing is saved.
            if (OptionManager.Options.QuickConnectMaxItem < 1)
                return;

            //delete the entry
            OptionManager.Options.QuickConnect.Remove(host);

            //add it in position
            OptionManager.Options.QuickConnect.Insert(0, host);

            //remove too much item
            while (OptionManager.Options.QuickConnect.Count > (OptionManager.Options.QuickConnectMaxItem * 2))
            {
                // The stored list may hold twice QuickConnectMaxItem entries. For example, with a
                // limit of 5 and 11 entries, the last one is removed, which leaves 10 with the
                // oldest dropped.
                OptionManager.Options.QuickConnect.RemoveAt(OptionManager.Options.QuickConnect.Count - 1);
            }

            // Options are saved on every accepted add, not in a batch.
            OptionManager.SaveOptions(false);
        }

        public static bool QuickConnect(QuickConnectParameter parameter)
        {
            // A null parameter opens nothing and leaves the history untouched.
            if (parameter == null)
                return false;

            #region Connection Creation
            Business.Connection connection;
            // The mode is copied to a local so that the template branch can override it without
            // changing the caller's parameter.
            var connectionMode = parameter.ConnectionMode;

            // Matching is exact and case-sensitive, so "rdp" falls to the default branch and is
            // treated as a template name.
            switch (parameter.QuickConnectType)
            {
                case "RDP":
                    connection = ConnectionManager.CreateConnectionDynamicInstance(ConnectionType.RDP);
                    break;
                case "SSHTunnel":
                    connection = ConnectionManager.CreateConnectionDynamicInstance(ConnectionType.SSHTunnel);
                    break;
                case "VNC":
                    connection = ConnectionManager.CreateConnectionDynamicInstance(ConnectionType.VNC);
                    break;
                case "Telnet":
                    connection = ConnectionManager.CreateConnectionDynamicInstance(ConnectionType.Telnet);
                    break;
                case "WebBrowser":
                    connection = ConnectionManager.CreateConnectionDynamicInstance(ConnectionType.WebBrowser);
                    if (!parameter.HostName.ToUpper().StartsWith(@"HTTP"))
                        parameter.HostName = @"http://" + parameter.HostName;
                    break;
                case "SSHShell":
                    connection = ConnectionManager.CreateConnectionDynamicInstance(ConnectionType.SSHShell);
                    break;
                default:
                    {
                        // A connection supplied by the caller takes precedence over a template
                        // looked up by name. The caller's ConnectionMode is ignored and Default is
                        // used instead.
                        connection = parameter.Connection ?? TemplateManager.CreateFromTemplate(parameter.QuickConnectType);
                        connectionMode = OpenConnectionMode.Default;
                        break;
                    }
            }

            #endregion

            // This covers a template name that was not found. An error is shown, false is
            // returned, and the history is not updated.
            if (connection == null)
            {
                UIService.ShowErrorMessage(MsgResources.UnableToFindTheSelectedTemplate, false);
                return false;
            }

            // HostWithPort is overwritten only when neither it nor, for web browser entries,
            // WebBrowserUrl contains the ${object:Host} placeholder. This keeps templates that
            // refer to the host through the placeholder.
            if (!StringUtils.NullToEmpty(connection.HostWithPort).Contains(@"${object:Host}"))
            {
                if (connection.ConnectionType != ConnectionType.WebBrowser || !StringUtils.NullToEmpty(connection.WebBrowserUrl).Contains(@"${object:Host}"))
                    connection.HostWithPort = parameter.HostName;
            }

            // Set on every path, including the placeholder cases where HostWithPort is left as it
            // was.
            connection.QuickConnectValue = parameter.HostName;

            if (!string.IsNullOrEmpty(OptionManager.Options.QuickConnectPrefix))
            {
                // For example, prefix "QC " with host "srv01" gives the name "QC srv01".
                connection.Name = OptionManager.Options.QuickConnectPrefix + parameter.HostName;
            }
            else
            {
                connection.Name = parameter.HostName;
            }

            if (!string.IsNullOrEmpty(parameter.CredentialID))
            {
                // A credential ID takes precedence: when it is set, the domain, user name and
                // password in the parameter are ignored. The dynamic credential value is applied
                // only alongside a credential ID.
                connection.CredentialConnectionID = parameter.CredentialID;

                if (!string.IsNullOrEmpty(parameter.DynamicCredentialID))
                {
                    connection.CredentialDynamicValue = parameter.DynamicCredentialID;
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(parameter.Domain))
                {
                    connection.HostDomain = parameter.Domain;
                }

                if (!string.IsNullOrEmpty(parameter.UserName))
                {
                    connection.HostUserName = parameter.UserName;
                }

                if (!parameter.Password.IsNullOrEmpty())
                {
                    // The secure password is converted to a plain string before it is stored on
                    // the connection.
                    connection.HostPassword = parameter.Password.FromSecureString();
                }
            }

            //RDP GATEWAY                       
            if (!string.IsNullOrEmpty(parameter.RDGateway))
            {
                // The gateway is written into the RDP settings whatever the connection type. It
                // forces an explicit profile and makes the gateway always used.
                connection.RDP.GatewayHostname = parameter.RDGateway;
                connection.RDP.GatewayProfileUsageMethod = RDPGatewayProfileUsageMethod.Explicit;
                connection.RDP.GatewayUsageMethod = RDPGatewayUsageMethod.Always;
            }

            if (parameter.Port > 0)
            {
                // Runs after HostWithPort has been set, so a positive explicit port is the last
                // value written. Zero or a negative value keeps the connection's existing port.
                connection.HostPort = parameter.Port;
            }

            if (!string.IsNullOrEmpty(parameter.TabTitle))
            {
                connection.TabTitle = parameter.TabTitle;
            }

                      
            ConnectionResult result = ConnectionManager.OpenConnection(connection, connectionMode);

            Add(parameter.HostName);

            return true;
        }
    }
}
