using Daldevel.RemoteDesktopManager.Business.Results;
using Daldevel.RemoteDesktopManager.Business.Connections;
using System.Collections.Generic;
using System;
using Daldevel.RemoteDesktopManager.Business.Entities;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// Users, repositories and the user's private vault of a data source; a file data source has none.
    /// </summary>
    public class SecuritySubDataSource : SubDataSource, Managers.ISecurityManager
    {
        public SecuritySubDataSource(BaseConnectionDataSource parent) : base(parent)
        {
        }

        /// <summary>
        /// Whether each user has a private vault: where the data source keeps it in its database.
        /// </summary>
        public virtual bool IsPrivateVaultSupported => IsPrivateVaultDatabaseSupported;

        public virtual bool IsTwoFactorServerSideSupported => false;

        public virtual void SaveUserSettings()
        {
        }

        public virtual string GetPrivateConnectionCacheID()
        {
            return null;
        }

        public virtual string GetPrivateConnections()
        {
            return null;
        }

        public virtual bool SavePersonalConnections(string content)
        {
            return false;
        }

        public virtual string CurrentLoggedUserName => System.Environment.UserName;

        public virtual string GetConnectionOverrides()
        {
            return null;
        }

        public virtual RepositoryEntity GetRepository(string repositoryID)
        {
            return null;
        }

        public SecuritySubDataSource()
        {
        }

        public virtual bool IsContentEncryptionSupported => false;

        public virtual bool IsSecurityGroupSupported => false;

        public virtual bool IsSystemAdministrator => false;

        public virtual bool IsUserSupported => false;

        public virtual bool IsWindowsAuthenticationSupported => false;

        public virtual bool CreateInternalUserInfo()
        {
            return false;
        }

        public virtual System.Data.DataTable GetAllUserGroupInfos()
        {
            return null;
        }

        public virtual string GetConnectionOverridesHash()
        {
            return null;
        }

        public virtual System.Data.DataTable GetGroupInfos()
        {
            return null;
        }

        public virtual System.Data.DataTable GetGroupInfos(System.Guid userInfoId)
        {
            return null;
        }

        public virtual RepositoryEntity[] GetRepositories(bool includeDefault = false)
        {
            return new RepositoryEntity[0];
        }

        public virtual RoleEntity[] GetRoles()
        {
            return new RoleEntity[0];
        }

        public virtual TwoFactorInfo GetTwoFactorInfo(System.Guid userInfoID)
        {
            return null;
        }

        public virtual UserEntity GetUser(System.Guid userId)
        {
            return null;
        }

        public virtual System.Guid[] GetUserGroupInfos(System.Guid userInfoId)
        {
            return new System.Guid[0];
        }

        public virtual UserEntity[] GetUsers()
        {
            return new UserEntity[0];
        }

        public virtual string[] GetUsersLocked()
        {
            return new string[0];
        }

        public virtual ServerUserType[] SupportedServerUserTypes()
        {
            return new ServerUserType[0];
        }

        /// <summary>The user's details that a data source keeps beside the user's security record.</summary>
        public class SaveUserInfoCustomData
        {
        }

        public virtual bool IsDisableUserSupported => false;

        public virtual bool IsEditMyAccountInfoSupported => false;

        public virtual bool IsEmailNotificationSupported => false;

        public virtual bool IsForcePublicIPValidationSupported => false;

        public virtual bool IsGetRepositoryNameSupported => false;

        public virtual bool IsHasAccessSupported => false;

        public virtual bool IsLoginEmailSupported => false;

        public virtual bool IsOfflinePasswordValidationSupported => false;

        public virtual bool IsPrivateVaultDatabaseSupported => false;

        public virtual bool IsRepositoryNotificationSupported => false;

        public virtual bool IsRepositorySupported => false;

        public virtual bool IsRepositorySwitchSupported => false;

        public virtual bool IsSecurityHistorySupported => false;

        public virtual bool IsTransferRepositorySupported => false;

        public virtual bool IsTwoFactorSupported => false;

        public virtual bool IsUnlockUsersSupported => false;

        public virtual bool IsUserAccountSupported => false;

        public virtual bool IsUserEmailInviteSupported => false;

        public virtual bool IsUserLicenceTypeModeSupported => false;

        public virtual bool IsUserMustChangePasswordAtNextLogonSupported => false;

        public virtual bool IsUserProfileJobTitleSupported => false;

        public virtual bool IsUserProfileSupported => false;

        public virtual bool IsUserRenameSupported => false;

        public virtual bool IsUserRoleSupported => false;

        public virtual bool ChangePassword(string oldPassword, string newPassword)
        {
            return default(bool);
        }

        public virtual bool DeleteGroupInfo(Guid groupInfoId)
        {
            return default(bool);
        }

        public virtual bool DeleteGroupInfoHistory(int historyID)
        {
            return default(bool);
        }

        public virtual bool DeleteRepository(Guid repositoryId, Guid? newRepositoryID)
        {
            return default(bool);
        }

        public virtual bool FixSqlLogin(UserEntity user)
        {
            return default(bool);
        }

        public virtual bool DeleteRole(RoleEntity role)
        {
            return default(bool);
        }

        public virtual bool DeleteUser(UserEntity user)
        {
            return default(bool);
        }

        public virtual bool DeleteUserInfoHistory(int historyID)
        {
            return default(bool);
        }

        public virtual GroupInfoHistoryEntity[] GetGroupInfoHistories(Guid groupInfoID)
        {
            return default(GroupInfoHistoryEntity[]);
        }

        public virtual string GetGroupInfoHistoryData(int historyID)
        {
            return default(string);
        }

        public virtual string ConnectionProtocol => default(string);

        public virtual string GetRepositoryName(Guid repositoryID)
        {
            return default(string);
        }

        public virtual SubscriptionEntity[] GetSubscriptions(Guid userId)
        {
            return default(SubscriptionEntity[]);
        }

        public virtual UserEntity GetUser()
        {
            return default(UserEntity);
        }

        public virtual UserInfoHistoryEntity[] GetUserInfoHistories(Guid userInfoID)
        {
            return default(UserInfoHistoryEntity[]);
        }

        public virtual string GetUserInfoHistoryData(int historyID)
        {
            return default(string);
        }

        public virtual Guid[] GetUsersWithSubscription()
        {
            return default(Guid[]);
        }

        public virtual bool IsRepositoryEmpty(Guid repositoryID)
        {
            return default(bool);
        }

        public virtual bool ResetPassword(UserEntity user, string newPassword)
        {
            return default(bool);
        }

        public virtual void ResetServerCache(ServerCacheElement cacheElement)
        {
        }

        public virtual SaveDataRowResult SaveGroupInfo(GroupInfoRow groupInfo)
        {
            return default(SaveDataRowResult);
        }

        public virtual bool IsActiveDirectoryRoleSupported => false;

        public virtual SaveDataRowResult SaveRepository(RepositoryEntity repository)
        {
            return default(SaveDataRowResult);
        }

        public virtual bool IsAdministratorChangePasswordAllowed => false;

        public virtual SaveDataRowResult SaveRole(RoleEntity role, Guid[] userGroupInfos)
        {
            return default(SaveDataRowResult);
        }

        public virtual SaveInfoItem[] SaveSubscriptions(SubscriptionEntity[] subscriptions)
        {
            return default(SaveInfoItem[]);
        }

        public virtual bool SaveTwoFactorInfo(string userSecurityEntityID, TwoFactorInfo twoFactorInfo)
        {
            return default(bool);
        }

        public virtual SaveDataRowResult SaveUser(UserEntity user, bool editMode, string password, SaveUserInfoCustomData customData, Guid[] userGroupInfos, SaveUserElement saveElement)
        {
            return default(SaveDataRowResult);
        }

        public virtual void SetCachedUserOverrides(string value)
        {
        }

        public virtual bool IsChangePasswordAllowed => false;

        public virtual void SetResetTwoFactor(string userID, bool resetTwoFactor)
        {
        }

        public virtual SaveDataRowResult UnlockUsers(string[] users)
        {
            return default(SaveDataRowResult);
        }

        public virtual bool UpdateUserName(UserEntity user)
        {
            return default(bool);
        }

        public virtual bool ValidateOfflinePassword(SecurityInfo securityInfo)
        {
            return default(bool);
        }

        public virtual bool ValidateUserName(string userName, bool integratedSecurity, bool isNew)
        {
            return default(bool);
        }

        public virtual bool IsConnectionUserOverrideSupported => false;

        public virtual bool IsCreateDatabaseLoginSupported => false;

        public virtual bool IsCustomRoleSupported => false;

        public virtual bool IsDatabaseAdministrator => false;

        public virtual bool IsMaximumUserReached => false;

        public virtual bool IsUserProfilePhoneNumbersSupported => false;

        public virtual bool IsAuthenticationTypeSupported => false;

        public virtual bool IsPermissionChangedSupported => false;

        public const string DataSourceColumnNameOverride = "EffectiveDate";

        public virtual void ResetUserCache()
        {
        }

        public const string FirstAdminUser = "admin";

        public virtual bool IsSQLWindowsAuthenticationSupported => false;

        public virtual bool IsConnectionSecured => false;

        public class SaveUserInfoAdvancedCustomData : SaveUserInfoCustomData
        {
            public bool CreateLogin { get; set; }

            public bool IntegratedSecurity { get; set; }
        }

        public virtual bool IsFixSqlLoginSupported => false;

        public virtual UserLoginData GetUserLoginData(string userName)
        {
            return null;
        }

        public virtual int GetUserCount()
        {
            return 0;
        }

        public virtual UserInfoRow CreateUserInfo(string userName, bool isSysAdmin)
        {
            return null;
        }

        public virtual bool ChangeSecurityProvider(ISecurityProvider securityProvider, SecurityProviderConfigurationResult configurationResult)
        {
            return false;
        }

        public virtual SaveDataRowResult SaveUser(UserEntity user, bool editMode, string password, SaveUserInfoCustomData customData, Guid[] userGroupInfos)
        {
            return SaveUser(user, editMode, password, customData, userGroupInfos, default(SaveUserElement));
        }

        protected Guid? UserID => Managers.SecurityManager.UserInfoID;
    }
}
