namespace Daldevel.RemoteDesktopManager.Business
{
    public class YubikeyTwoFactorDescriptor : BaseTwoFactorDescriptor
    {
        public override TwoFactorAuthenticationType AuthenticationType
        {
            get { return TwoFactorAuthenticationType.Yubikey; }
        }

        public override string Name
        {
            get { return "Yubikey"; }
        }

        /// <summary>
        /// Asks for a one-time password when the application is protected by a Yubikey; it must come from that key (its
        /// first 12 characters are the key's public ID). The Yubico validation service is not asked.
        /// </summary>
        public override bool ValidateApplicationMode()
        {
            if (!Managers.ApplicationSettingsManager.CanLockWithYubikey)
            {
                return true;
            }

            var login = Kernel.UIService.ShowYubikeyLogin();
            return login != null && !login.Canceled && login.Key != null && login.Key.Length > 12
                && login.Key.StartsWith(Managers.ApplicationSettingsManager.YubikeyKey, System.StringComparison.Ordinal);
        }
    }
}
