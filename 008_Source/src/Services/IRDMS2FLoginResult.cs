namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The answer of the team-server two-factor dialog: the code the user typed.
    /// </summary>
    public interface IRDMS2FLoginResult
    {
        bool Canceled { get; }

        bool GoOffline { get; }

        string ValidationCode { get; }
    }
}
