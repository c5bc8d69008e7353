namespace Daldevel.RemoteDesktopManager.Business
{
    public class NoTwoFactorDescriptor : BaseTwoFactorDescriptor
    {
        public override TwoFactorAuthenticationType AuthenticationType
        {
            get { return TwoFactorAuthenticationType.None; }
        }

        public override string Name
        {
            get { return "None"; }
        }
    }
}
