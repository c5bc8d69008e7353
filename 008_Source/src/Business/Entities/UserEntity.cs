namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    public class UserEntity
    {
        public UserSecurityEntity UserSecurity { get; set; }
        public UserAccountEntity UserAccount { get; set; }

        public string[] Groups { get; set; }

        public UserEntity()
        {
        }

        public UserEntity(UserAccountEntity userAccount, UserSecurityEntity userSecurity, UserProfileEntity userProfile)
        {
            UserAccount = userAccount;
            UserSecurity = userSecurity;
            UserProfile = userProfile;
        }

        public UserProfileEntity UserProfile { get; set; }

        public static UserEntity Create()
        {
            var id = System.Guid.NewGuid();
            return new UserEntity(new UserAccountEntity { ID = id }, new UserSecurityEntity { ID = id, IsEnabled = true, HasAccessRDM = true }, new UserProfileEntity { ID = id, UserID = id });
        }

        public DataSourceUserSettings GetMetaData()
        {
            return UserAccount.Settings ?? (UserAccount.Settings = new DataSourceUserSettings());
        }

        public System.Guid Key { get; set; }

        public string[] RoleGroups { get; set; }

        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
