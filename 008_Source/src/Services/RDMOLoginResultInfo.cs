namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// An answer of the online sign-in dialog.
    /// </summary>
    public class RDMOLoginResultInfo : IRDMOLoginResult
    {
        public bool Canceled { get; set; }

        public string Email { get; set; }

        public string Password { get; set; }

        public bool AutomaticSignIn { get; set; }
    }
}
