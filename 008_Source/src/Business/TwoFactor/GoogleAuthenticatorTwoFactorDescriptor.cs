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
    }
}
