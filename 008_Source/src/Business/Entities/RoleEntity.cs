namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    public class RoleEntity : UserEntity
    {
        public RoleEntity()
        {
        }

        public RoleEntity(UserAccountEntity userAccount, UserSecurityEntity userSecurity, UserProfileEntity userProfile) : base(userAccount, userSecurity, userProfile)
        {
        }
    }
}
