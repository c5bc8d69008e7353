using Daldevel.RemoteDesktopManager.Business.Entities;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// Users, repositories and the user's private vault of a data source; a file data source has none.
    /// </summary>
    public class SecuritySubDataSource : SubDataSource
    {
        public SecuritySubDataSource(BaseConnectionDataSource parent) : base(parent)
        {
        }

        public virtual bool IsPrivateVaultSupported => false;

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

        public virtual bool IsUserAccountSupported => false;

        public virtual bool IsRepositorySupported => false;

        public virtual bool IsDatabaseAdministrator => false;

        public virtual bool IsUserProfileSupported => false;

        public virtual bool IsUserMustChangePasswordAtNextLogonSupported => false;

        public virtual bool IsUserProfilePhoneNumbersSupported => false;

        public virtual bool IsUserProfileJobTitleSupported => false;

        public virtual bool IsLoginEmailSupported => false;

        public virtual bool IsUserLicenceTypeModeSupported => false;

        public virtual bool IsAuthenticationTypeSupported => false;

        public virtual bool IsPermissionChangedSupported => false;

        public const string DataSourceColumnNameOverride = "EffectiveDate";

        public virtual UserEntity GetUser()
        {
            return null;
        }

        public virtual void ResetUserCache()
        {
        }
    }
}
