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

        public static bool HasAccess(SecurityRoleDataSourceRight right, bool defaultValue = false)
        {
            return SecurityManager.IsAdministrator || defaultValue;
        }

        /// <summary>
        /// An administrator has every right; another user none on an entry of a security group he has no access to,
        /// and on the others the right's default.
        /// </summary>
        public static bool HasAccess(Connection connection, SecurityRoleRight right, bool defaultValue)
        {
            if (SecurityManager.IsAdministrator)
            {
                return true;
            }

            return connection != null && SecurityManager.HasAccess(connection.SecurityGroup, SecurityGroupManager.UserGroups()) && defaultValue;
        }

        public static bool CanEdit(Connection connection)
        {
            return HasAccess(connection, SecurityRoleRight.Edit, true);
        }

        public static bool CanEditSecurity(Connection connection)
        {
            return HasAccess(connection, SecurityRoleRight.EditSecurity, false);
        }

        public static bool CanExecuteInventoryReport(Connection connection, bool defaultValue)
        {
            return HasAccess(connection, SecurityRoleRight.ExecuteInventoryReport, defaultValue);
        }

        public static bool CanExecuteRemoteTools(Connection connection, bool defaultValue)
        {
            return HasAccess(connection, SecurityRoleRight.ExecuteRemoteTools, defaultValue);
        }

        public static bool CanViewConnectionHistory(Connection connection, bool defaultValue)
        {
            return HasAccess(connection, SecurityRoleRight.ViewConnectionHistory, defaultValue);
        }

        public static bool CanViewPassword(Connection connection, bool defaultValue)
        {
            return HasAccess(connection, SecurityRoleRight.ViewPassword, defaultValue);
        }

        public static bool CanViewPasswordHistory(Connection connection, bool defaultValue)
        {
            return HasAccess(connection, SecurityRoleRight.ViewPasswordHistory, defaultValue);
        }

        public static InheritedRoleInfo GetInheritedAccessInfo(Connection connection, SecurityRoleRight right)
        {
            return new InheritedRoleInfo { Right = right, HasAccess = HasAccess(connection, right, true), SecurityGroup = connection?.SecurityGroup };
        }

        /// <summary>
        /// The roles, given by ID or name, as their names joined for display.
        /// </summary>
        public static string FormatRoles(string[] roles)
        {
            if (roles == null)
            {
                return string.Empty;
            }

            return string.Join(", ", roles.Select(r => RoleManager.GetRoleNames(new[] { r }).FirstOrDefault() ?? r));
        }

        /// <summary>
        /// Whether the user, found by ID or name, belongs to one of the roles (given by ID or name).
        /// </summary>
        public static bool UserHasRole(string[] roles, string userInfoID, string userName)
        {
            if (roles == null || roles.Length == 0)
            {
                return false;
            }

            var user = UserManager.GetAllUsers().FirstOrDefault(u => u.UserSecurity != null
                && (string.Equals(u.UserSecurity.ID.ToString(), userInfoID, System.StringComparison.OrdinalIgnoreCase)
                    || string.Equals(u.UserSecurity.Name, userName, System.StringComparison.OrdinalIgnoreCase)));
            var names = RoleManager.GetRoleNames(roles).Concat(roles);
            return user?.RoleGroups != null && user.RoleGroups.Any(g => names.Contains(g, System.StringComparer.OrdinalIgnoreCase)
                || RoleManager.GetRoleNames(new[] { g }).Any(n => names.Contains(n, System.StringComparer.OrdinalIgnoreCase)));
        }

        /// <summary>
        /// Security roles apply where the data source has its own users.
        /// </summary>
        public static bool IsSupported => SecurityManager.SecurityDataSource != null && SecurityManager.SecurityDataSource.IsUserSupported;
    }
}
