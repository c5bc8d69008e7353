using Daldevel.RemoteDesktopManager.Business.Entities;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A user's second-factor settings, kept on the server as XML.
    /// </summary>
    public class TwoFactorInfo
    {
        public TwoFactorAuthenticationType AuthenticationType { get; set; }
        public bool IsConfigured { get; set; }
        public string AccountName { get; set; }
        public string Key { get; set; }

        public DuoCapability DuoSelectedCapability { get; set; }

        public string DuoSelectedDeviceID { get; set; }

        public bool IsPreConfigured { get; set; }

        public string ValidationCode { get; set; }
    }
}
