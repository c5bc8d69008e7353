namespace Daldevel.RemoteDesktopManager.Business
{
    public class DuoTwoFactorDescriptor : BaseTwoFactorDescriptor
    {
        public override TwoFactorAuthenticationType AuthenticationType
        {
            get { return TwoFactorAuthenticationType.Duo; }
        }

        public override string Name
        {
            get { return "Duo"; }
        }
    }
}
