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
    }
}
