using Daldevel.RemoteDesktopManager.Business.Entities;

namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The answer of the Duo dialog: a passcode to log in with, or the log-in the dialog made itself.
    /// </summary>
    public interface IDuoAuthenticationResult
    {
        bool Canceled { get; }

        string Passcode { get; }

        RDMSLoginInfo LoginInfo { get; }
    }
}
