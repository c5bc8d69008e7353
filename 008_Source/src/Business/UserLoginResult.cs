namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// What the user typed in a login prompt.
    /// </summary>
    public class UserLoginResult
    {
        public bool Cancel { get; set; }

        public string UserName { get; set; }

        public string Domain { get; set; }

        public string Password { get; set; }
    }
}
