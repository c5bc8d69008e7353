namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The answer of the online sign-in dialog.
    /// </summary>
    public interface IRDMOLoginResult
    {
        bool Canceled { get; }

        string Email { get; }

        string Password { get; }

        bool AutomaticSignIn { get; }
    }
}
