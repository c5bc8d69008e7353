using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Services;

namespace Daldevel.RemoteDesktopManager.Start
{
    /// <summary>
    /// The answer of a console dialog: log-in, two-factor code, or Duo passcode.
    /// </summary>
    public sealed class DialogAnswer : IRDMSLoginResult, IRDMS2FLoginResult, IDuoAuthenticationResult
    {
        public bool Canceled { get; set; }

        public bool GoOffline { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        public string ValidationCode { get; set; }

        public string Passcode { get; set; }

        public RDMSLoginInfo LoginInfo { get; set; }
    }
}
