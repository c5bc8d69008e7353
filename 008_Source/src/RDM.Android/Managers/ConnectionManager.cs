/*
 * Prepares connections before they are opened and keeps the shared list of loaded connections in
 * step with edits. Open-time helpers resolve the host to use, the host domain, the display and
 * gateway settings, the credentials and any jump-box route, writing their results straight onto
 * the Connection object. List helpers split multi-group connections into one entry per group,
 * merge shared templates and filter what comes back from a data source. Save and offline-edit
 * helpers log the change, update the loaded entries held in _loadedEntries and mark them dirty
 * through SetDirty unless a batch is running.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Forms;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Core;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class ConnectionManager
    {
        /// <summary>
        /// Compares the two permission stamps without regard to case, so "AbC" and "abc" count as
        /// unchanged. If either connection is null, this reports no change rather than a change.
        /// </summary>
        static bool PermissionStampHasChanged(Connection oldConnection, Connection newConnection)
        {
            if (oldConnection == null || newConnection == null)
            {
                return false;
            }

            return string.Compare(oldConnection.Security.GetPermissionStamp(), newConnection.Security.GetPermissionStamp(), StringComparison.OrdinalIgnoreCase) != 0;
        }

        /// <summary>
        /// Returns false without pinging when the connection has no resolvable host name, after
        /// logging why. Otherwise it runs the ping inside the wait-progress dialog and returns the
        /// ping result.
        /// </summary>
        static bool ConnectVpnForConnection(Connection connection, ref VpnResult vpnResult)
        {
            if (String.IsNullOrEmpty(PingManager.GetHostName(connection)))
            {
                LogManager.LogInfo(MsgResources.UnableToDetectTheHostAvailability);
                return false;
            }

            // Stays false unless the ping callback runs and finds the host online.
            var isOnline = false;
            var localVpnResult = vpnResult;

            void PingForVpn()
            {
                // The local function writes isOnline through its closure, so the value is read
                // only after ShowWaitProgress returns.
                isOnline = PingManager.IsOnline(connection.ToIsOnlineParameter());
            }

            UIService.ShowWaitProgress(MsgResources.PingForVPN, PingForVpn);
            vpnResult = localVpnResult;
            return isOnline;
        }

        /// <summary>
        /// Returns false only when the user cancels the host picker. Every other path returns true,
        /// and HostFull may have been replaced with the chosen or first-online host.
        /// </summary>
        static bool CheckForAlternateHosts(Connection connection)
        {
            if (connection.AlternateHostList.IsNullOrEmpty())
            {
                return true;
            }
            var hosts = new List<string>();

            // The main host is resolved first and placed first in the list, followed by the
            // alternates in their stored order. Entries that resolve to an empty string are
            // dropped.
            var tempHost = VariableManager.ReplaceVariables(connection.HostFull, connection);
            if (!string.IsNullOrEmpty(tempHost))
            {
                hosts.Add(tempHost);
            }

            foreach (var host in connection.AlternateHostList)
            {
                var tempAltHost = VariableManager.ReplaceVariables(host, connection);
                if (!string.IsNullOrEmpty(tempAltHost))
                {
                    hosts.Add(tempAltHost);
                }
            }

            // With the main host and every alternate resolving empty except one, there is nothing
            // to choose between, so the method returns true. The exception is user-select mode
            // with custom hosts allowed, where the picker is still shown.
            if (hosts.Count < 2)
            {
                if (connection.AlternateHostMode != AlternateHostMode.AllowUserToSelect || !connection.AlternateHostAllowCustomHost)
                {
                    return true;
                }
            }

            switch (connection.AlternateHostMode)
            {
                case AlternateHostMode.SelectOnlineHost:
                case AlternateHostMode.SelectOnlineHostFast:
                    var pingMethod = PingConnectionMethod.Ping;
                    // The fast mode probes over TCP instead of ICMP ping.
                    if (connection.AlternateHostMode == AlternateHostMode.SelectOnlineHostFast)
                    {
                        pingMethod = PingConnectionMethod.Tcp;
                    }

                    // If no host answers, HostFull is left as it was and the connection still
                    // proceeds.
                    var onlineHost = PingManager.IsOnlineAlternateHostList(connection, hosts, pingMethod);
                    if (!string.IsNullOrEmpty(onlineHost))
                    {
                        connection.HostFull = onlineHost;
                    }

                    break;
                case AlternateHostMode.AllowUserToSelect:
                    var selectHost = UIService.ShowSelectFromStringList(RDM.Resources.ProjectData.IconText.alt_site_map, MsgResources.SelectADestination, hosts.ToArray());
                    // A null or empty pick means the dialog was dismissed, which aborts the open.
                    if (string.IsNullOrEmpty(selectHost))
                    {
                        return false;
                    }

                    connection.HostFull = selectHost;
                    break;
            }

            return true;
        }

        /// <summary>
        /// A null or empty array is returned unchanged. Otherwise groups are dispatched before
        /// templates are merged, so the merge sees the dispatched group entries.
        /// </summary>
        static Connection[] DoAfterGetConnections(Connection[] connectionList, bool forceRefresh = true)
        {
            if (connectionList == null || connectionList.Length == 0)
            {
                return connectionList;
            }

            connectionList = DispatchGroups(connectionList);
            connectionList = MergeTemplate(connectionList);

            // The extra steps run only when forceRefresh is false. The security filter runs after
            // the merge, so copies produced by the merge are filtered too.
            if (!forceRefresh)
            {
                connectionList = SetPopertieConnectionSourceInParameters(connectionList, false);
                connectionList = SecurityRoleManager.FilterSecurity(connectionList);
                connectionList = SetPathToConnectionName(connectionList);
            }

            return connectionList;
        }

        static void PrepareDisplay(Connection connection)
        {
            // Only Remote Desktop connections take the global display override.
            if (connection.ConnectionType != ConnectionType.RemoteDesktop)
            {
                return;
            }
            // Apply global options configurations on the fly
            if (OptionManager.Options.RDPDisplayMode != ConnectionDisplayMode.None)
            {
                // A global mode other than None replaces both the per-connection mode and the
                // monitor.
                connection.DisplayMode = OptionManager.Options.RDPDisplayMode;
                connection.DisplayMonitor = OptionManager.Options.RDPDisplayMonitor;
            }
        }

        /// <summary>
        /// Detect the host domain if the domain auto detect preference is activated.
        /// </summary>
        /// <param name="connection">The connection.</param>
        static void PrepareDomain(Connection connection)
        {
            // && binds tighter than ||, so this returns when neither the host override nor an
            // override type is set, or when Host is empty.
            if (!connection.DomainHostOverride && connection.DomainOverrideType == DomainOverrideType.None || string.IsNullOrEmpty(connection.Host))
            {
                return;
            }
            // The host is resolved to a name before any branch runs. An empty result leaves
            // HostDomain untouched.
            var host = PingManager.GetHostName(connection.Host, true);
            if (string.IsNullOrEmpty(host))
            {
                return;
            }

            // The DomainHostOverride flag takes this branch whatever DomainOverrideType holds.
            if (connection.DomainHostOverride || connection.DomainOverrideType == DomainOverrideType.WindowsHostDomain)
            {
                var detectedDomain = DetectDomainForHostName(host);
                if (!string.IsNullOrEmpty(detectedDomain))
                {
                    connection.HostDomain = detectedDomain;
                }
                return;
            }
            if (connection.DomainOverrideType == DomainOverrideType.ConnectionDomainGroup)
            {
                // An empty group domain leaves the existing HostDomain in place.
                if (!string.IsNullOrEmpty(connection.MetaInformation.Domain))
                {
                    connection.HostDomain = connection.MetaInformation.Domain;
                    return;
                }

                return;
            }
            if (connection.DomainOverrideType == DomainOverrideType.ConnectionUserName)
            {
                // Derives the domain from the connection's own user name. An empty result keeps
                // the current HostDomain.
                var detectedDomain = DomainManager.GetDomain(connection.HostUserName);
                if (!string.IsNullOrEmpty(detectedDomain))
                {
                    connection.HostDomain = detectedDomain;
                }
                return;
            }
        }

        /// <summary>
        /// Pings the gateway.
        /// </summary>
        /// <param name="connection">The connection.</param>
        static void PingGateway(Connection connection)
        {
            if (connection.ConnectionType != ConnectionType.RemoteDesktop)
            {
                return;
            }

            // The VPN credential connection ID is read before ApplyExistingGateway runs, so the
            // credential is resolved from the value present before the gateway is applied.
            if (!string.IsNullOrEmpty(connection.VPN.ExistingGatewayID))
            {
                var vpnCredentialconnectionId = connection.VPN.VPNCredentialConnectionID;
                connection.ApplyExistingGateway(connection.VPN.ExistingGatewayID);
                connection.ApplyCredential(vpnCredentialconnectionId, CredentialRepositoryDestination.Gateway, null, CredentialResolveMode.FromVPNPreferences);
            }

            if (!connection.RDP.PingForGateway) return;
            // Gateway usage is switched on only when PingForGateway is set and the ping succeeds.
            // Otherwise the gateway settings stay as they were.
            if (!PingManager.IsOnline(connection.ToIsOnlineParameter())) return;

            connection.RDP.GatewayProfileUsageMethod = RDPGatewayProfileUsageMethod.SpecificProfile;
            connection.RDP.GatewayUsageMethod = RDPGatewayUsageMethod.UseTheseGatewayServerSettings;
        }

        /// <summary>
        /// Returns false when the jump route does not apply: the feature is disabled, there is no
        /// online connection, the entry is not a jump, or the jump box is missing or not RDP. It
        /// also returns false when a custom VPN fails to come up. In every false case
        /// connectionResult stays null.
        /// </summary>
        static bool EvalAndLaunchJump(Connection curCon, OpenConnectionParameter cop, out ConnectionResult connectionResult)
        {
            connectionResult = null;

            if (DataSourceManager.DataSourceSettings.DisableRdmAgentAndJump)
            {
                return false;
            }

            if (!OnlineSettingsManager.IsConnected)
            {
                return false;
            }

            if (!curCon.IsJump)
            {
                return false;
            }

            var jumpBoxConnection = FindPrimitiveJumpConnection(curCon);
            if (jumpBoxConnection == null || jumpBoxConnection.ConnectionType != ConnectionType.RemoteDesktop)
            {
                return false;
            }

            curCon.Jump.JumpType = JumpType.Disable;
            // The jump box is cloned before its jump type is changed, so the change lands on the
            // clone rather than on the object FindPrimitiveJumpConnection returned.
            jumpBoxConnection = jumpBoxConnection.Clone(true, false);
            jumpBoxConnection.Jump.JumpType = JumpType.Disable;

            cop.Mode = OpenConnectionMode.JumpMode;
            cop.Jump = curCon;
            // The target connection travels in cop.Jump and points back to the cloned jump box, so
            // the opener receives both ends of the route.
            curCon.JumpCommand.ParentConnection = jumpBoxConnection;
            curCon.JumpCommand.DataSourceID = DataSourceManager.DataSourceID;

            // When the VPN comes from another connection's session, that connection is prepared
            // with VPN-preference credentials. It is then forced enabled and given this
            // connection's close and group options, and this connection adopts its VPN settings.
            if (curCon.VPN.Application == VPNApplication.ExistingSessionFromConnection)
            {
                var vpnConnectionId = curCon.VPN.ExistingSessionID;
                if (!string.IsNullOrEmpty(vpnConnectionId))
                {
                    var connection = ConnectionManager.FindConnection(vpnConnectionId);

                    if (connection != null)
                    {
                        connection = Prepare(connection, true, false, true, true, true, CredentialResolveMode.FromVPNPreferences);
                        connection.VPN.Enabled = true;
                        connection.VPN.AutoClose = curCon.VPN.AutoClose;
                        connection.VPN.CloseMode = curCon.VPN.CloseMode;
                        connection.VPN.VPNGroupName = curCon.VPN.VPNGroupName;

                        curCon.VPN = connection.VPN;
                    }
                }
            }

            // A forced new session allows multiple connections and always opens a new jump box,
            // skipping the reuse lookup below.
            if (jumpBoxConnection.MetaInformation.JumpForceNewSession)
            {
                jumpBoxConnection.MetaInformation.AllowMultipleConnections = DefaultBoolean.True;

                if (curCon.VPN.Application == VPNApplication.CustomVPN)
                {
                    if (ConnectVpnForConnection(curCon))
                    {
                        connectionResult = OpenConnection(jumpBoxConnection, cop);
                        return true;
                    }

                    return false;
                }

                connectionResult = OpenConnection(jumpBoxConnection, cop);
                return true;
            }

            // Without a forced new session, an already-opened jump box is reused and its existing
            // result returned.
            var connectionWatcher = OpenedConnectionManager.Find(jumpBoxConnection.ID);
            if (connectionWatcher != null)
            {
                connectionResult = connectionWatcher.ConnectionResult;
                return true;
            }

            // For a custom VPN, the jump box opens only after the VPN ping succeeds.
            if (curCon.VPN.Application == VPNApplication.CustomVPN)
            {
                if (ConnectVpnForConnection(curCon))
                {
                    connectionResult = OpenConnection(jumpBoxConnection, cop);
                    return true;
                }

                return false;
            }

            connectionResult = OpenConnection(jumpBoxConnection, cop);
            return true;
        }

        static Connection[] SetPopertieConnectionSourceInParameters(Connection[] currentValue)
            => null;

        static void PrepareCredential(Connection connection)
        {
            // Only connection types whose descriptor supports private keys are touched. A null
            // descriptor skips the step.
            var ctd = TypeDescriptorManager.GetConnectionTypeDescriptorInfo(connection);
            if (ctd == null || !ctd.SupportPrivateKey)
            {
                return;
            }
            ctd.PreparePrivateKey(connection);
        }

        static void PrepareHostDomain(Connection connection)
        {
            // With format None, user names are left exactly as stored.
            if (connection.UserNameFormat == ConnectionUserNameFormat.None)
            {
                return;
            }

            // Password-list connections with password-list credentials rewrite each entry's user
            // with that entry's own domain, and never touch HostUserName. Entries with an empty
            // user are skipped.
            if (connection.ConnectionType == ConnectionType.PasswordList && connection.Credentials != null)
            {
                if (connection.Credentials.CredentialType == CredentialResolverConnectionType.PasswordList)
                {
                    if (connection.Credentials.PasswordList == null)
                    {
                        return;
                    }
                    foreach (var password in connection.Credentials.PasswordList)
                    {
                        if (!String.IsNullOrEmpty(password.User))
                        {
                            password.User = DomainManager.ReplaceDomain(password.User, password.Domain, connection.UserNameFormat);
                        }
                    }

                    return;
                }
            }

            // Every other connection rewrites only HostUserName with HostDomain, and only when a
            // user name is present.
            var hostUserName = connection.HostUserName;
            if (string.IsNullOrEmpty(hostUserName))
            { 
                return;
            }
            connection.HostUserName = DomainManager.ReplaceDomain(hostUserName, connection.HostDomain, connection.UserNameFormat);
        }                     

        static Connection[] MergeTemplate(IEnumerable<Connection> currentValue)
        {

            // Null input yields null. Null entries inside the sequence are dropped.
            if (currentValue == null)
            {
                return null;
            }
            var connectionList = currentValue.ToArray();


            var mergedConnection = new List<Connection>();


            // Merge Shared template with groups
            var groupTemplatesList = connectionList.Where(template =>
                template != null && template.ConnectionType == ConnectionType.Group).ToList();

            foreach (var con in connectionList)
            {
                if (con != null)
                {
                    // A non-template connection in more than one group is replaced by one copy per
                    // allowed group, each with GroupMain set to that group. For example, Groups
                    // ["A","B"] with only A allowed yields a single copy for A, and the original
                    // is not kept.
                    if (con.Groups.Length > 1 && !con.SharedTemplate)
                    {
                        var copyConnectionParameters = new ConnectionCopyParameters { ResetGroupName = true };

                        foreach (var group in con.Groups)
                        {
                            if (IsGroupAllowed(group, groupTemplatesList))
                            {
                                var newConnection = con.Copy(copyConnectionParameters);
                                newConnection.GroupMain = group;
                                mergedConnection.Add(newConnection);
                            }
                        }
                    }
                    else
                    {
                        // Connections in at most one group, and shared templates, pass through as
                        // they are.
                        mergedConnection.Add(con);
                    }
                }
            }

            // Merge Shared Template with a different ID
            var sharedTemplates = mergedConnection.Where(template => template.ConnectionType == ConnectionType.Group && template.SharedTemplate)
                .GroupBy(template => template.SharedTemplateId)
                .SelectMany(g => g);

            // GroupBy followed by SelectMany only reorders the list so that templates sharing a
            // SharedTemplateId sit next to each other.
            var sharedTemplatesList = sharedTemplates.ToList();
            
            if (sharedTemplatesList.Count > 0)
            {
                if (OptionManager.Options.IsDebugLevel(DebugLevel.SharedTemplate))
                {
                    sharedTemplatesList.ForEach(template => LogManager.LogDebug($"SHARED TEMPLATE ID_{template.ID}_GroupName_{template.MetaInformation.GroupName}_IsMerged_{template.IsMerged}"));
                }

                sharedTemplatesList.ForEach(template =>
                    {
                        // IsMerged stays on the objects, so a template merged in an earlier call
                        // is skipped here.
                        if (template.IsMerged)
                        {
                            return;
                        }

                        // The flag is set before the search, and the search excludes merged
                        // templates. With two mergeable templates X then Y of one ID, X is
                        // rewritten, and Y then finds only the already-merged X and is left alone.
                        template.IsMerged = true;
                        if (!mergedConnection.Any(t => !t.IsMerged && t != template && t.SharedTemplateId == template.SharedTemplateId && CanMergeTemplates(template, t)))
                        {
                            return;
                        }

                        // The merged template's groups are rebuilt from its domain share, and
                        // rights are recomputed against the whole merged list.
                        template.Groups = DomainShareManager.GetDomainShareConcatenation(template.Domain.DomainShare);
                        RightsManager.UpdateRights(template, mergedConnection);
                        LogManager.LogDebug($@"NEW SHARED TEMPLATE GROUP NAME: {template.MetaInformation.GroupName}, SHARED TEMPLATE DOMAIN Share: {template.Domain.DomainShareName}");
                    }
                );
            }
            return mergedConnection.ToArray();
        }

        static void LogConnectionSaved(SaveConnectionLogResult result, Connection connection)
        {
            // None returns before the MRU update and backup. Every other value, including one not
            // listed, still reaches them.
            switch (result)
            {
                case SaveConnectionLogResult.None:
                    return;
                case SaveConnectionLogResult.Created:
                    LogManager.LogConnectionAdded(connection);
                    break;
                case SaveConnectionLogResult.Updated:
                    LogManager.LogConnectionEdited(connection);
                    break;
                case SaveConnectionLogResult.PasswordChanged:
                    LogManager.LogConnectionPasswordChanged(connection);
                    break;
                // A save that changed both the entry and its password writes both log records.
                case SaveConnectionLogResult.UpdatedAndPasswordChanged:
                    LogManager.LogConnectionEdited(connection);
                    LogManager.LogConnectionPasswordChanged(connection);
                    break;
            }

            MRUConnectionManager.AddMRU(connection.ID);

            BackupManager.Backup(DataSource, Connections, EntryCount);
        }

        /// <summary>
        /// Connections the list changed.
        /// </summary>
        static void ConnectionListChanged(Connection newConnection, ConnectionCache value, bool forceConnectionListChanged = false)
        {
            // Marks the cache dirty only when the list comparison reports a change, or when it is
            // forced through the flag.
            if (ConnectionListChanged(newConnection, value.ConnectionList, forceConnectionListChanged))
            {
                value.SetDirty();
            }
        }

        static void SetDirty()
        {
            // Nothing is marked during a data-source batch, or when the entries are already
            // force-dirty.
            if (DataSource.IsInBatch || _loadedEntries.IsForcedDirty)
            {
                return;
            }

            _loadedEntries.SetDirty();
        }

        static void RefreshMissingGroups(BaseConnectionDataSource source, Connection connection, bool forceRefresh)
        {
            // Runs only while offline with offline editing allowed; otherwise the connection is
            // left unchanged.
            if (!OfflineManager.IsOffline)
            {
                return;
            }

            if (!OfflineManager.AllowOfflineEdit)
            {
                return;
            }

            // Entries created offline keep the Added action. Others are stamped with the current
            // Windows user and local time and marked Updated.
            if (connection.OfflineAction != OfflineAction.Added)
            {
                connection.UpdatedBy = SecurityManager.CurrentWindowsUserName;
                connection.UpdateDateTime = DateTime.Now;
                connection.OfflineAction = OfflineAction.Updated;
            }

            OfflineManager.AddOrUpdate(connection, source);
            OpenedConnectionManager.UpdateConnectionInfo(connection);
            // More than one result from the merge means the connection was split across groups, so
            // the loaded list is rebuilt for its main group.
            var connectionList = MergeTemplate(new[] { connection });
            if (connectionList != null && connectionList.Length > 1)
            {
                var connectionsToDelete = _loadedEntries.ConnectionList.Where(c => c.Groups.Contains(connection.GroupMain)).ToArray();

                // Entries listed in connectionsToDelete are captured before removal. Their Groups
                // arrays then lose the main group unless the connection's groups contain their
                // PathName.
                _loadedEntries.RemoveConnection(con => con.Groups.Contains(connection.GroupMain));

                connectionsToDelete.ForEach(c =>
                {
                    if (c.Groups.Contains(connection.GroupMain) && !connection.Groups.Contains(c.PathName))
                    {
                        var groups = c.Groups.ToList();
                        groups.Remove(connection.GroupMain);
                        c.Groups = groups.ToArray();
                    }
                });

                // The per-group copies produced by the merge replace the removed entries.
                _loadedEntries.AddConnections(connectionList);
            }

            SetDirty();

            // The missing-group action forces an immediate save of the current data source.
            if (connection.OfflineAction == OfflineAction.MissingGroupMethod)
            {
                SaveFile(DataSourceManager.DataSource, true);
            }

            if (forceRefresh)
            {
                // The full connection view is reloaded only when the caller asks for it.
                UIService.LoadAllConnectionView(true);
            }
        }
    }
}
