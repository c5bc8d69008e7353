namespace Daldevel.RemoteDesktopManager.Business
{
    public class GoogleAuthenticatorTwoFactorDescriptor : BaseTwoFactorDescriptor
    {
        /// <summary>The account name an authenticator app shows for a code of this server.</summary>
        public static string AccountName => "Daldevel Server";

        public override TwoFactorAuthenticationType AuthenticationType
        {
            get { return TwoFactorAuthenticationType.GoogleAuthenticator; }
        }

        public override string Name
        {
            get { return "Google Authenticator"; }
        }

        /// <summary>
        /// Asks for the authenticator's code when the application is protected by one; it must be the current code of the key.
        /// </summary>
        public override bool ValidateApplicationMode()
        {
            if (!Managers.ApplicationSettingsManager.UsingGoogleAuthenticator)
            {
                return true;
            }

            var login = Kernel.UIService.ShowGoogleAuthenticatorLogin(Name);
            return login != null && !login.Canceled
                && Managers.GoogleAuthenticatorManager.GetPassword(Managers.ApplicationSettingsManager.GoogleAuthenticatorKey, TwoFactorHelper.DefaultInterval) == login.Key;
        }
    }
}
