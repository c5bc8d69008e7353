namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    public class WebCredentials
    {
        public string UserName { get; set; }
        public string Password { get; set; }
    }
}
