using System;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The security of the selected data source. A data source without its own user security (local files) leaves
    /// the user administrator of every entry.
    /// </summary>
    public static class SecurityManager
    {
        public static CustomSecurityInfo CustomSecurity { get; } = new CustomSecurityInfo();

        public static SecuritySubDataSource SecurityDataSource => ConnectionManager.DataSource?.Security;

        public static string CurrentWindowsUserName => Environment.UserName;

        public static string CurrentLoggedUserName => SecurityDataSource?.CurrentLoggedUserName ?? CurrentWindowsUserName;

        public static Guid? UserInfoID { get; set; }

        public static bool IsAdministrator => !UserInfoID.HasValue;

        public static bool LoadSecurity(BaseConnectionDataSource dataSource)
        {
            CustomSecurity.Invalidated = false;
            CustomSecurity.OfflineMode = dataSource.OfflineMode;
            return true;
        }

        public static void ApplyDataSourceSettings()
        {
            CustomSecurity.Invalidated = false;
        }

        public static void ResetUserSecurityContextAndCaches()
        {
            UserInfoID = null;
            CustomSecurity.Invalidated = true;
        }

        public static UserEntity GetCurrentLoggedInUser()
        {
            return new UserEntity();
        }

        public static bool UserHasAccess(UserEntity user, UserHasAccessMode mode)
        {
            return user != null;
        }

        public static Guid[] GetUserGroupInfos(Guid userInfoID, bool includeInherited)
        {
            return new Guid[0];
        }

        public static bool HasAccess(string securityGroup, Guid[] userGroups)
        {
            if (IsAdministrator || string.IsNullOrEmpty(securityGroup))
            {
                return true;
            }

            Guid group;
            return Guid.TryParse(securityGroup, out group) && Array.IndexOf(userGroups, group) >= 0;
        }

        public static bool EnableEdit(Connection connection)
        {
            return IsAdministrator || HasAccess(connection.SecurityGroup, UserInfoID.HasValue ? GetUserGroupInfos(UserInfoID.Value, true) : new Guid[0]);
        }

        public static string GetConnectionPassword(Connection connection, bool decrypt)
        {
            return connection.ClearTextPassword ?? string.Empty;
        }

        public static string OfflineHash { get; set; }

        public static string OfflineUserName { get; set; }

        public static string ConnectionUnsafePassword { get; set; }

        public static bool IsChangePasswordAllowed => SecurityDataSource?.IsChangePasswordAllowed ?? false;

        /// <summary>
        /// The security of the data source in use, passed to the dialogs and checks that act on its users.
        /// </summary>
        public static SecuritySubDataSource DefaultManager => SecurityDataSource;

        /// <summary>
        /// True when the user is the one who last logged in on line and the password hashes to the kept hash.
        /// </summary>
        public static bool IsOfflineHashValid(string userName, string password)
        {
            return !string.IsNullOrEmpty(OfflineHash) && string.Equals(userName, OfflineUserName, StringComparison.OrdinalIgnoreCase) && OfflineHash == EncryptionManager.CreateHash(password);
        }

        public static string GetSecurityGroupIDByName(string name)
        {
            // The data sources in the build keep no security groups: no name is found.
            return string.Empty;
        }

        /// <summary>
        /// Exporting is a right of the administrator (every user of a data source without user security).
        /// </summary>
        public static bool CanExport => IsAdministrator;

        /// <summary>
        /// Whether the user may add entries to a folder: always without user security, else if the folder's security group is one of the user's.
        /// </summary>
        public static CanSaveResult CanAddInGroup(string group)
        {
            if (IsAdministrator || SecurityDataSource == null || !SecurityDataSource.IsSecurityGroupSupported)
            {
                return new CanSaveResult(true);
            }

            var folder = System.Linq.Enumerable.FirstOrDefault(ConnectionManager.Connections, c => c.ConnectionType == ConnectionType.Group && string.Equals(c.PathName, group, StringComparison.OrdinalIgnoreCase));

            if (folder == null || HasAccess(folder.SecurityGroup, GetUserGroupInfos(UserInfoID.Value, true)))
            {
                return new CanSaveResult(true);
            }

            return new CanSaveResult(false, group);
        }

        /// <summary>
        /// The security groups of the data source.
        /// </summary>
        public static GroupInfoEntity[] GetAllSecurityGroups()
        {
            var table = SecurityDataSource?.GetGroupInfos();

            if (table == null || !table.Columns.Contains("ID"))
            {
                return new GroupInfoEntity[0];
            }

            return System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(System.Linq.Enumerable.Cast<System.Data.DataRow>(table.Rows),
                row => new GroupInfoEntity { ID = (Guid)row["ID"], Name = table.Columns.Contains("Name") ? row["Name"] as string : null }));
        }

        public static CanSaveResult CanEdit(Connection connection)
        {
            return new CanSaveResult(EnableEdit(connection));
        }
    }
}
