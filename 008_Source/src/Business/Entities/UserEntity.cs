namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    public class UserEntity
    {
        public UserSecurityEntity UserSecurity { get; set; }
        public UserAccountEntity UserAccount { get; set; }

        public string[] Groups { get; set; }
    }
}
