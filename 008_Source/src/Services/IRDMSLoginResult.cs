namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The answer of the team-server log-in dialog.
    /// </summary>
    public interface IRDMSLoginResult
    {
        bool Canceled { get; }

        bool GoOffline { get; }

        string UserName { get; }

        string Password { get; }
    }
}
