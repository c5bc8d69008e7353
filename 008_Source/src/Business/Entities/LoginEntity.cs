namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    public class LoginEntity
    {
        public string TokenId { get; set; }
    }
}
