namespace Daldevel.RemoteDesktopManager.Business
{
    public class PasswordListItem
    {
        public string User { get; set; }

        public string Domain { get; set; }

        public string Password { get; set; }
    }
}
