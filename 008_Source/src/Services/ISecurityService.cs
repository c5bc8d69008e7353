using System;
using System.Collections.Generic;
using System.Data;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The security of the selected data source for the signed-in user.
    /// </summary>
    public interface ISecurityService : IService
    {
        bool AllowAdd { get; }

        bool AllowDelete { get; }

        bool AllowDragAndDrop { get; }

        bool AllowEdit { get; }

        bool AllowOfflineMode { get; }

        bool AllowRevealPassword { get; }

        bool AllowSendKeyPassword { get; }

        bool CanExport { get; }

        bool CanImport { get; }

        bool CanMove { get; }

        bool CanViewInformations { get; }

        string CurrentLoggedUserName { get; }

        string CurrentWindowsUserName { get; }

        CustomSecurity CustomSecurity { get; }

        ISecurityManager DefaultManager { get; }

        bool IsActiveDirectoryRoleSupported { get; }

        bool IsAdministrator { get; }

        bool IsChangePasswordAllowed { get; }

        bool IsCreateDatabaseLoginSupported { get; }

        bool IsCustomRoleSupported { get; }

        bool IsDataSourceExpired { get; }

        bool IsDisableUserSupported { get; }

        bool IsFixSqlLoginSupported { get; }

        bool IsLoginEmailSupported { get; }

        bool IsMaximumUserReached { get; }

        bool IsReadOnly { get; }

        bool IsResetPasswordAllowed { get; }

        bool IsRoleSupported { get; }

        bool IsSecurityHistorySupported { get; }

        bool IsSQLWindowsAuthenticationSupported { get; }

        bool IsTwoFactorSupported { get; }

        bool IsUnlockUsersSupported { get; }

        bool IsUserProfilePhoneNumbersSupported { get; }

        bool IsUserProfileSupported { get; }

        bool IsUserRenameSupported { get; }

        bool IsWindowsAuthenticationSupported { get; }

        string OfflineHash { get; set; }

        string OfflineUserName { get; set; }

        bool RevealPasswordDisabled { get; }

        SecuritySubDataSource SecurityDataSource { get; }

        Guid? UserInfoID { get; }

        string UserInfoIDValue { get; }

        CanSaveResult CanAdd(Connection connection);

        CanSaveResult CanAddInGroup(string group);

        CanSaveResult CanDelete(Connection connection);

        bool CanDelete(Connection[] connections);

        CanSaveResult CanDeleteInGroup(string group);

        CanSaveResult CanEdit(Connection connection);

        CanSaveResult CanEditInGroup(string group);

        bool CanViewPassword(Connection connection);

        bool ChangePassword(string oldPassword, string newPassword);

        bool EnableAdd(Connection connection, bool isRoot);

        bool EnableDelete(Connection connection);

        bool EnableEdit(Connection connection);

        bool FixSqlLogin(UserEntity user);

        UserEntity GetCurrentLoggedInUser();

        string GetDeletePermissions(Connection connection);

        string GetEditPermissions(Connection connection);

        string GetSecurityGroupName(string securityId, DataTable groupInfos);

        string GetSecurityGroupName(Guid securityId, DataTable groupInfos);

        string GetSecurityGroupNames(Connection connection, string separator = ", ");

        TwoFactorInfo GetTwoFactorInfo(Guid userInfoID);

        Guid[] GetUserGroupInfos(Guid userInfoID);

        DataTable GetUserGroupInfosForAdministration();

        string[] GetUsersLocked();

        string GetViewPermissions(Connection connection);

        bool HasSecurityManagement();

        bool IsDenied(string securityGroup, bool isAdministrator, IEnumerable<string> denyList);

        bool ResetPassword(UserEntity user, string newPassword);

        bool SaveTwoFactorInfo(string userSecurityEntityID, TwoFactorInfo twoFactorInfo);

        void SetResetTwoFactor(string userID, bool resetTwoFactor);

        ServerUserType[] SupportedServerUserTypes();

        SaveDataRowResult UnlockUsers(string[] users);

        bool UpdateUserName(UserEntity user);

        bool UserHasAccess(UserEntity user, UserHasAccessMode hasAccessMode);

        bool ValidateUserName(string userName, bool isWindowsAuthentication, bool isNew);
    }
}
