using System.Linq;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Keeps the entries the current user may see.
    /// </summary>
    public static class SecurityRoleManager
    {
        public static Connection[] FilterSecurity(Connection[] connections)
        {
            if (connections == null)
            {
                return new Connection[0];
            }

            if (SecurityManager.IsAdministrator)
            {
                return connections;
            }

            var groups = SecurityManager.GetUserGroupInfos(SecurityManager.UserInfoID.Value, true);
            return connections.Where(c => SecurityManager.HasAccess(c.SecurityGroup, groups)).ToArray();
        }

        public static bool HasAccess(SecurityRoleDataSourceRight right)
        {
            return SecurityManager.IsAdministrator;
        }

        /// <summary>
        /// Security roles apply where the data source has its own users.
        /// </summary>
        public static bool IsSupported => SecurityManager.SecurityDataSource != null && SecurityManager.SecurityDataSource.IsUserSupported;

        /// <summary>
        /// Whether the user has a right on the entry: the administrator has every right, another user those of the entry's security group.
        /// </summary>
        public static bool HasAccess(Connection connection, SecurityRoleRight right, bool inherited)
        {
            return SecurityManager.IsAdministrator || SecurityManager.HasAccess(connection.SecurityGroup, SecurityManager.GetUserGroupInfos(SecurityManager.UserInfoID.Value, inherited));
        }
    }
}
