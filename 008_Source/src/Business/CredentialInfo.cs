namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The credentials resolved for an entry.
    /// </summary>
    public class CredentialInfo
    {
        public string UserName { get; set; }

        public string Domain { get; set; }

        public string Password { get; set; }
    }
}
