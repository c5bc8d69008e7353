/*
 * Forwards the building of group lists and the lookup of available groups for connections to the
 * static GroupConnectionManager, and keeps no state.
 */
using System.Collections.Generic;
using Business = Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Services
{
    public class GroupConnectionService : IGroupConnectionService
    {
        public GroupConnectionService()
        {
        }


        /// <summary>
        /// nameof evaluates to "GroupConnectionService" at compile time and stays in step if the
        /// class is renamed, unlike the string literals used by the other services here.
        /// </summary>
        public string ServiceName { get { return nameof(GroupConnectionService); } }

        /// <summary>
        /// Both optional flags are forwarded as given. When omitted, showCredentialGroupOnly
        /// reaches the manager as false and loadCredentialsInSessions as true.
        /// </summary>
        public List<Business.Connection> GetConnectionGroupList(Business.Connection[] connections, bool showCredentialGroupOnly = false, bool loadCredentialsInSessions = true)
        {
            return RemoteDesktopManager.Managers.GroupConnectionManager.GetConnectionGroupList(connections, showCredentialGroupOnly, loadCredentialsInSessions);
        }

        public Business.Connection[] GetAvailableGroups(Business.Connection[] allConnections, Business.Connection includeConnection)
        {
            return RemoteDesktopManager.Managers.GroupConnectionManager.GetAvailableGroups(allConnections, includeConnection);
        }
    }
}
