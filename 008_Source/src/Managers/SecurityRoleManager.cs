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
        /// Administrators have every right; other users hold the given default, as no role names the right for them.
        /// </summary>
        public static bool HasAccess(SecurityRoleDataSourceRight right, bool defaultValue)
        {
            return SecurityManager.IsAdministrator || defaultValue;
        }
    }
}
