/*
 * Supplies group connection type behavior by extending BaseConnectionTypeService with
 * GroupConnectionType and GroupConnectionTypeDescriptor and by implementing
 * IGroupConnectionTypeService. The overrides of base members (the descriptor list, descriptor
 * lookup, and the host, domain, user name and password getters and setters) send each call to the
 * static GroupConnectionTypeManager. The group-name helpers added by this class do the same. The
 * class has no fields, so all group data is read from or written to the Connection objects and the
 * manager.
 */
using Business = Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The two type arguments bind the base class to group types, so Find takes a
    /// GroupConnectionType and returns a GroupConnectionTypeDescriptor.
    /// </summary>
    public class GroupConnectionTypeService : BaseConnectionTypeService<GroupConnectionType, Business.GroupConnectionTypeDescriptor>, IGroupConnectionTypeService
    {
        public GroupConnectionTypeService()
        {
        }

        /// <summary>
        /// Descriptors is read from the manager on every access, and its declared element type is
        /// the descriptor interface rather than the concrete group descriptor.
        /// </summary>
        public override Business.IConnectionTypeDescriptor[] Descriptors
        {
            get
            {
                return RemoteDesktopManager.Managers.GroupConnectionTypeManager.Descriptors;
            }
        }

        /// <summary>
        /// This override replaces the base ServiceName with a constant literal.
        /// </summary>
        public override string ServiceName { get { return "GroupConnectionTypeService"; } }

        public void EnsureNonVirtualGroup(Business.Connection connection)
        {
            RemoteDesktopManager.Managers.GroupConnectionTypeManager.EnsureNonVirtualGroup(connection);
        }

        /// <summary>
        /// The type and subtype pair is handed to the manager, which does the matching, and this
        /// override adds no caching.
        /// </summary>
        public override Business.GroupConnectionTypeDescriptor Find(GroupConnectionType connectionType, string connectionSubType)
        {
            return RemoteDesktopManager.Managers.GroupConnectionTypeManager.Find(connectionType, connectionSubType);
        }

        public override string GetHost(Business.Connection connection)
        {
            return RemoteDesktopManager.Managers.GroupConnectionTypeManager.GetHost(connection);
        }

        public override string GetHostDomain(Business.Connection connection, bool resolving = true)
        {
            return RemoteDesktopManager.Managers.GroupConnectionTypeManager.GetHostDomain(connection);
        }

        public override string GetHostPassword(Business.Connection connection, bool resolving = true)
        {
            return RemoteDesktopManager.Managers.GroupConnectionTypeManager.GetHostPassword(connection);
        }

        public override string GetHostUserName(Business.Connection connection, bool resolving = true)
        {
            return RemoteDesktopManager.Managers.GroupConnectionTypeManager.GetHostUserName(connection);
        }

        public override string GetHostWithPort(Business.Connection connection)
        {
            return RemoteDesktopManager.Managers.GroupConnectionTypeManager.GetHostWithPort(connection);
        }

        /// <summary>
        /// includeParent is forwarded, and the manager's third argument is always false, so callers
        /// cannot change it through this interface.
        /// </summary>
        public Business.Connection[] GetInheritedGroups(Business.Connection connection, bool includeParent)
        {
            return RemoteDesktopManager.Managers.GroupConnectionTypeManager.GetInheritedGroups(connection, includeParent, false);
        }

        /// <summary>
        /// GetMultiGroups, SplitGroup and GetParentGroup work on group name strings. The parsing
        /// rules belong to the manager, and this wrapper only passes the string through.
        /// </summary>
        public string[] GetMultiGroups(string groupName)
        {
            return RemoteDesktopManager.Managers.GroupConnectionTypeManager.GetMultiGroups(groupName);
        }

        public string GetParentGroup(string group)
        {
            return RemoteDesktopManager.Managers.GroupConnectionTypeManager.GetParentGroup(group);
        }

        public string GetTypeID(GroupConnectionType connectionType, string connectionSubType)
        {
            return RemoteDesktopManager.Managers.GroupConnectionTypeManager.GetTypeID(connectionType, connectionSubType);
        }

        public bool IsCrossDepartment(string groupName)
        {
            return RemoteDesktopManager.Managers.GroupConnectionTypeManager.IsCrossDepartment(groupName);
        }

        public override void SetHost(Business.Connection connection, string host)
        {
            RemoteDesktopManager.Managers.GroupConnectionTypeManager.SetHost(connection, host);
        }

        public override void SetHostDomain(Business.Connection connection, string domain)
        {
            RemoteDesktopManager.Managers.GroupConnectionTypeManager.SetHostDomain(connection, domain);
        }

        /// <summary>
        /// Unlike the other setters, this one returns the manager's boolean, so callers can see the
        /// outcome of setting the password.
        /// </summary>
        public override bool SetHostPassword(Business.Connection connection, string password)
        {
            return RemoteDesktopManager.Managers.GroupConnectionTypeManager.SetHostPassword(connection, password);
        }

        public override void SetHostUserName(Business.Connection connection, string userName)
        {
            var results = RemoteDesktopManager.Managers.GroupConnectionTypeManager.SetHostUserName(connection, userName);
        }

        public override void SetHostWithPort(Business.Connection connection, string host)
        {
            RemoteDesktopManager.Managers.GroupConnectionTypeManager.SetHostWithPort(connection, host);
        }

        /// <summary>
        /// The string array is passed as given to the manager, together with the connection whose
        /// groups it sets.
        /// </summary>
        public void SetMultiGroups(Business.Connection currentConnection, string[] groupList)
        {
            RemoteDesktopManager.Managers.GroupConnectionTypeManager.SetMultiGroups(currentConnection, groupList);
        }

        public string[] SplitGroup(string groupName)
        {
            return RemoteDesktopManager.Managers.GroupConnectionTypeManager.SplitGroup(groupName);
        }

        /// <summary>
        /// allowNull and isPrivateVaultConnection are both forwarded, and isPrivateVaultConnection
        /// defaults to false when omitted.
        /// </summary>
        public Business.Connection[] SplitInGroupConnections(string groupName, bool allowNull, bool isPrivateVaultConnection = false)
        {
            return RemoteDesktopManager.Managers.GroupConnectionTypeManager.SplitInGroupConnections(groupName, allowNull, isPrivateVaultConnection);
        }
    }
}
