using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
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

        /// <summary>
        /// The user that the data source's security logged in (null where the data source keeps no users).
        /// </summary>
        private static UserEntity loggedInUser;

        public static bool IsAdministrator => !UserInfoID.HasValue || loggedInUser?.UserSecurity?.IsAdministrator == true;

        /// <summary>
        /// Logs the current user in through the data source's security: a data source that keeps users knows the
        /// user or has the user administer it; a data source without users leaves the user administrator.
        /// </summary>
        public static bool LoadSecurity(BaseConnectionDataSource dataSource)
        {
            CustomSecurity.Invalidated = false;
            CustomSecurity.OfflineMode = dataSource.OfflineMode;
            var security = dataSource.Security;
            loggedInUser = security != null && security.IsSupported ? security.GetUser() : null;
            UserInfoID = loggedInUser?.UserSecurity?.ID;
            return security == null || !security.IsSupported || loggedInUser != null || security.IsSystemAdministrator;
        }

        public static void ApplyDataSourceSettings()
        {
            CustomSecurity.Invalidated = false;
        }

        public static void ResetUserSecurityContextAndCaches()
        {
            UserInfoID = null;
            loggedInUser = null;
            CustomSecurity.Invalidated = true;
        }

        public static UserEntity GetCurrentLoggedInUser()
        {
            return loggedInUser;
        }

        /// <summary>
        /// Whether the user may use this application (or the password vault) on the data source; where the security
        /// checks no such access, or there is no user, the user has access.
        /// </summary>
        public static bool UserHasAccess(UserEntity user, UserHasAccessMode mode)
        {
            if (user?.UserSecurity == null || SecurityDataSource == null || !SecurityDataSource.IsHasAccessSupported)
            {
                return true;
            }

            return user.UserSecurity.IsEnabled && (mode == UserHasAccessMode.Vault ? user.UserSecurity.HasAccessPVM : user.UserSecurity.HasAccessRDM);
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
            return securityGroup.Split(';').Any(g => Guid.TryParse(g.Trim(), out group) && Array.IndexOf(userGroups, group) >= 0);
        }

        public static bool EnableEdit(Connection connection)
        {
            return AllowEdit && HasAccess(connection.SecurityGroup, UserInfoID.HasValue ? GetUserGroupInfos(UserInfoID.Value, true) : new Guid[0]);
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

        public static SecurityInfo GetOfflineSecurityInfo()
        {
            var user = GetCurrentLoggedInUser()?.UserSecurity;
            return new SecurityInfo
            {
                IsAdministrator = IsAdministrator,
                UserInfoID = UserInfoID,
                CanAdd = IsAdministrator || user?.CanAdd == true,
                CanEdit = IsAdministrator || user?.CanEdit == true,
                CanDelete = IsAdministrator || user?.CanDelete == true,
                UserOverrideString = CustomSecurity.UserOverrides,
            };
        }

        public static void SetOfflineSecurityInfo(SecurityInfo info)
        {
            UserInfoID = info.UserInfoID;
            // offline, the user has the rights kept with the offline file
            loggedInUser = info.UserInfoID.HasValue
                ? new UserEntity { UserSecurity = new UserSecurityEntity { ID = info.UserInfoID.Value, IsAdministrator = info.IsAdministrator, CanAdd = info.CanAdd, CanEdit = info.CanEdit, CanDelete = info.CanDelete } }
                : null;
            CustomSecurity.UserOverrides = info.UserOverrideString;
            CustomSecurity.Invalidated = false;
        }

        public static bool LoadOfflineSecurity()
        {
            return OfflineManager.LoadSecurity(ConnectionManager.DataSource);
        }

        private static UserSecurityEntity CurrentUserSecurity => UserInfoID.HasValue
            ? UserManager.GetAllUsers().FirstOrDefault(u => u.UserSecurity != null && u.UserSecurity.ID == UserInfoID.Value)?.UserSecurity
            : null;

        private static DataSourceSettings Settings => ConnectionManager.DataSourceSettings;

        private static Guid[] CurrentUserGroups => UserInfoID.HasValue ? GetUserGroupInfos(UserInfoID.Value, true) : new Guid[0];

        public static bool AllowAdd => IsAdministrator || CurrentUserSecurity?.CanAdd == true;

        public static bool AllowEdit => IsAdministrator || CurrentUserSecurity?.CanEdit == true;

        public static bool AllowDelete => IsAdministrator || CurrentUserSecurity?.CanDelete == true;

        public static bool AllowDragAndDrop => AllowEdit && Settings?.DisableDragAndDrop != true;

        public static bool AllowOfflineMode => Settings == null || Settings.AllowOfflineMode;

        public static bool RevealPasswordDisabled => Settings != null && !Settings.AllowRevealPassword;

        public static bool AllowRevealPassword => IsAdministrator || !RevealPasswordDisabled;

        public static bool AllowSendKeyPassword => IsAdministrator || Settings == null || Settings.AllowSendKeyPassword;

        public static bool CanExport => IsAdministrator || AllowRevealPassword;

        public static bool CanImport => AllowAdd;

        public static bool CanMove => AllowEdit;

        public static bool CanViewInformations => true;

        public static bool IsReadOnly => ConnectionManager.DataSource?.IsReadOnly ?? false;

        public static bool IsDataSourceExpired => ConnectionManager.DataSource?.IsExpired ?? false;

        public static bool IsActiveDirectoryRoleSupported => SecurityDataSource?.IsActiveDirectoryRoleSupported ?? false;

        public static bool IsCreateDatabaseLoginSupported => SecurityDataSource?.IsCreateDatabaseLoginSupported ?? false;

        public static bool IsCustomRoleSupported => SecurityDataSource?.IsCustomRoleSupported ?? false;

        public static bool IsDisableUserSupported => SecurityDataSource?.IsDisableUserSupported ?? false;

        public static bool IsFixSqlLoginSupported => SecurityDataSource?.IsFixSqlLoginSupported ?? false;

        public static bool IsLoginEmailSupported => SecurityDataSource?.IsLoginEmailSupported ?? false;

        public static bool IsMaximumUserReached => SecurityDataSource?.IsMaximumUserReached ?? false;

        public static bool IsResetPasswordAllowed => SecurityDataSource?.IsAdministratorChangePasswordAllowed ?? false;

        public static bool IsRoleSupported => SecurityDataSource?.IsUserRoleSupported ?? false;

        public static bool IsSQLWindowsAuthenticationSupported => SecurityDataSource?.IsSQLWindowsAuthenticationSupported ?? false;

        public static bool IsSecurityHistorySupported => SecurityDataSource?.IsSecurityHistorySupported ?? false;

        public static bool IsTwoFactorSupported => SecurityDataSource?.IsTwoFactorSupported ?? false;

        public static bool IsUnlockUsersSupported => SecurityDataSource?.IsUnlockUsersSupported ?? false;

        public static bool IsUserProfilePhoneNumbersSupported => SecurityDataSource?.IsUserProfilePhoneNumbersSupported ?? false;

        public static bool IsUserProfileSupported => SecurityDataSource?.IsUserProfileSupported ?? false;

        public static bool IsUserRenameSupported => SecurityDataSource?.IsUserRenameSupported ?? false;

        public static bool IsWindowsAuthenticationSupported => SecurityDataSource?.IsWindowsAuthenticationSupported ?? false;

        public static string UserInfoIDValue => UserInfoID?.ToString() ?? string.Empty;

        public static bool HasSecurityManagement()
        {
            return SecurityDataSource != null && SecurityDataSource.IsSupported;
        }

        private static CanSaveResult Allowed(bool allowed, string securityGroup)
        {
            return allowed && HasAccess(securityGroup, CurrentUserGroups) ? CanSaveResult.Allowed : CanSaveResult.Denied;
        }

        private static string GroupSecurity(string group)
        {
            return string.IsNullOrEmpty(group) ? null : ConnectionManager.FindConnectionGroup(group, true)?.SecurityGroup;
        }

        public static CanSaveResult CanAdd(Connection connection)
        {
            return Allowed(AllowAdd, connection?.SecurityGroup);
        }

        public static CanSaveResult CanAddInGroup(string group)
        {
            return Allowed(AllowAdd, GroupSecurity(group));
        }

        public static CanSaveResult CanEdit(Connection connection)
        {
            return Allowed(AllowEdit, connection?.SecurityGroup);
        }

        public static CanSaveResult CanEditInGroup(string group)
        {
            return Allowed(AllowEdit, GroupSecurity(group));
        }

        public static CanSaveResult CanDelete(Connection connection)
        {
            return Allowed(AllowDelete, connection?.SecurityGroup);
        }

        public static bool CanDelete(Connection[] connections)
        {
            return connections != null && connections.All(c => CanDelete(c) == CanSaveResult.Allowed);
        }

        public static CanSaveResult CanDeleteInGroup(string group)
        {
            return Allowed(AllowDelete, GroupSecurity(group));
        }

        public static bool CanViewPassword(Connection connection)
        {
            return SecurityRoleManager.CanViewPassword(connection, AllowRevealPassword);
        }

        public static bool EnableAdd(Connection connection, bool isRoot)
        {
            return AllowAdd && (isRoot || HasAccess(connection?.SecurityGroup, CurrentUserGroups));
        }

        public static bool EnableDelete(Connection connection)
        {
            return CanDelete(connection) == CanSaveResult.Allowed;
        }

        /// <summary>
        /// The security group that decides who may see, edit or delete the entry.
        /// </summary>
        public static string GetViewPermissions(Connection connection)
        {
            return GetSecurityGroupNames(connection);
        }

        public static string GetEditPermissions(Connection connection)
        {
            return GetSecurityGroupNames(connection);
        }

        public static string GetDeletePermissions(Connection connection)
        {
            return GetSecurityGroupNames(connection);
        }

        /// <summary>
        /// The name of a security group in a table of groups (columns ID and Name); empty when it is not there.
        /// </summary>
        public static string GetSecurityGroupName(string securityId, DataTable groupInfos)
        {
            Guid id;
            return Guid.TryParse(securityId, out id) ? GetSecurityGroupName(id, groupInfos) : string.Empty;
        }

        public static string GetSecurityGroupName(Guid securityId, DataTable groupInfos)
        {
            if (groupInfos == null || !groupInfos.Columns.Contains("ID") || !groupInfos.Columns.Contains("Name"))
            {
                return string.Empty;
            }

            var row = groupInfos.Rows.Cast<DataRow>().FirstOrDefault(r => Guid.TryParse(Convert.ToString(r["ID"]), out var rowID) && rowID == securityId);
            return row == null ? string.Empty : Convert.ToString(row["Name"]);
        }

        public static string GetSecurityGroupNames(Connection connection, string separator = ", ")
        {
            if (string.IsNullOrEmpty(connection?.SecurityGroup) || SecurityDataSource == null)
            {
                return string.Empty;
            }

            var groups = SecurityDataSource.GetGroupInfos();
            return string.Join(separator, connection.SecurityGroup.Split(';').Select(g => GetSecurityGroupName(g.Trim(), groups)).Where(n => n.Length > 0));
        }

        public static DataTable GetUserGroupInfosForAdministration()
        {
            return SecurityDataSource?.GetGroupInfos() ?? new DataTable();
        }

        /// <summary>
        /// Whether the security group is in the deny list of a user who is not an administrator.
        /// </summary>
        public static bool IsDenied(string securityGroup, bool isAdministrator, IEnumerable<string> denyList)
        {
            return !isAdministrator && !string.IsNullOrEmpty(securityGroup) && denyList != null
                && denyList.Any(d => string.Equals(d, securityGroup, StringComparison.OrdinalIgnoreCase));
        }

        public static bool ChangePassword(string oldPassword, string newPassword)
        {
            return SecurityDataSource != null && SecurityDataSource.ChangePassword(oldPassword, newPassword);
        }

        public static bool FixSqlLogin(UserEntity user)
        {
            return SecurityDataSource != null && SecurityDataSource.FixSqlLogin(user);
        }

        public static TwoFactorInfo GetTwoFactorInfo(Guid userInfoID)
        {
            return SecurityDataSource?.GetTwoFactorInfo(userInfoID);
        }

        public static string[] GetUsersLocked()
        {
            return SecurityDataSource?.GetUsersLocked() ?? new string[0];
        }

        public static bool ResetPassword(UserEntity user, string newPassword)
        {
            return SecurityDataSource != null && SecurityDataSource.ResetPassword(user, newPassword);
        }

        public static bool SaveTwoFactorInfo(string userSecurityEntityID, TwoFactorInfo twoFactorInfo)
        {
            return SecurityDataSource != null && SecurityDataSource.SaveTwoFactorInfo(userSecurityEntityID, twoFactorInfo);
        }

        public static void SetResetTwoFactor(string userID, bool resetTwoFactor)
        {
            SecurityDataSource?.SetResetTwoFactor(userID, resetTwoFactor);
        }

        public static ServerUserType[] SupportedServerUserTypes()
        {
            return SecurityDataSource?.SupportedServerUserTypes() ?? new ServerUserType[0];
        }

        public static SaveDataRowResult UnlockUsers(string[] users)
        {
            return SecurityDataSource?.UnlockUsers(users) ?? SaveDataRowResult.Failed;
        }

        public static bool UpdateUserName(UserEntity user)
        {
            return SecurityDataSource != null && SecurityDataSource.UpdateUserName(user);
        }

        public static bool ValidateUserName(string userName, bool isWindowsAuthentication, bool isNew)
        {
            return SecurityDataSource != null && SecurityDataSource.ValidateUserName(userName, isWindowsAuthentication, isNew);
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

            return table.Rows.Cast<System.Data.DataRow>()
                .Select(row => new GroupInfoEntity { ID = (Guid)row["ID"], Name = table.Columns.Contains("Name") ? row["Name"] as string : null })
                .ToArray();
        }

        /// <summary>
        /// What the current user runs: the edition of the application.
        /// </summary>
        public static InfoManager CurrentUser => InfoManager.Instance;
    }
}
