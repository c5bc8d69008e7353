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
    }
}
