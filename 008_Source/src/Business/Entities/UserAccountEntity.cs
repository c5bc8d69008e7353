namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    public class UserAccountEntity
    {
        public string Password { get; set; }
        public string Email { get; set; }
    }
}
