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
            return roleNames ?? (roleNames = new string[0]);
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
    }
}
