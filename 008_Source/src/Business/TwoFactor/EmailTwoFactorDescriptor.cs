namespace Daldevel.RemoteDesktopManager.Business
{
    public class EmailTwoFactorDescriptor : BaseTwoFactorDescriptor
    {
        public override TwoFactorAuthenticationType AuthenticationType
        {
            get { return TwoFactorAuthenticationType.Email; }
        }

        public override string Name
        {
            get { return "Email"; }
        }
    }
}
