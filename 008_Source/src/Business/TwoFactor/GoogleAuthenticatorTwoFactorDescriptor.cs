namespace Daldevel.RemoteDesktopManager.Business
{
    public class GoogleAuthenticatorTwoFactorDescriptor : BaseTwoFactorDescriptor
    {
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
