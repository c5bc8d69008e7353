using System;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The security roles of the selected data source.
    /// </summary>
    public static class RoleManager
    {
        private static string[] roleNames;

        public static string[] GetAllRoleNames()
        {
            return roleNames ?? (roleNames = GetAllRoles().Where(r => r.UserSecurity != null).Select(r => r.UserSecurity.Name).ToArray());
        }

        public static void ResetCache()
        {
            roleNames = null;
        }

        public static bool RoleExists(Business.Entities.RoleEntity role)
        {
            var roles = SecurityManager.SecurityDataSource?.GetRoles() ?? new Business.Entities.RoleEntity[0];
            return role?.UserSecurity != null && System.Linq.Enumerable.Any(roles, r => r.UserSecurity != null && r.UserSecurity.ID == role.UserSecurity.ID);
        }

        public static RoleEntity[] GetAllRoles()
        {
            return SecurityManager.SecurityDataSource?.GetRoles() ?? new RoleEntity[0];
        }

        /// <summary>
        /// The names of the roles with the given IDs, in that order; an unknown ID has no name.
        /// </summary>
        public static string[] GetRoleNames(string[] roleIDs)
        {
            var roles = GetAllRoles().Where(r => r.UserSecurity != null).ToArray();
            return (roleIDs ?? new string[0])
                .Select(id => roles.FirstOrDefault(r => string.Equals(r.UserSecurity.ID.ToString(), id, StringComparison.OrdinalIgnoreCase))?.UserSecurity.Name)
                .Where(n => n != null)
                .ToArray();
        }

        public static SaveDataRowResult SaveRole(RoleEntity role, Guid[] userGroupInfos)
        {
            ResetCache();
            return SecurityManager.SecurityDataSource == null ? SaveDataRowResult.Failed : SecurityManager.SecurityDataSource.SaveRole(role, userGroupInfos);
        }

        public static bool DeleteRole(RoleEntity role)
        {
            ResetCache();
            return SecurityManager.SecurityDataSource != null && SecurityManager.SecurityDataSource.DeleteRole(role);
        }
    }
}
