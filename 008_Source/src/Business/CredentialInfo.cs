namespace Daldevel.RemoteDesktopManager.Business
{
    public class CredentialInfo
    {
        public string UserName { get; set; }

        public string Password { get; set; }

        public string Domain { get; set; }
    }
}
