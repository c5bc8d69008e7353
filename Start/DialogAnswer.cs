using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Services;

namespace Daldevel.RemoteDesktopManager.Start
{
    /// <summary>
    /// The answer of a console dialog: log-in, two-factor code, Duo passcode or repository choice.
    /// </summary>
    public sealed class DialogAnswer : IRDMSLoginResult, IRDMS2FLoginResult, IDuoAuthenticationResult, ISelectRepositoryResult
    {
        public bool Canceled { get; set; }

        public bool GoOffline { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        public string ValidationCode { get; set; }

        public string Passcode { get; set; }

        public RDMSLoginInfo LoginInfo { get; set; }

        public RepositoryEntity Repository { get; set; }
    }
}
