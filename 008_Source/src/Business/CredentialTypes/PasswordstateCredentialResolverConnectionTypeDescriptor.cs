namespace Daldevel.RemoteDesktopManager.Business
{
    public class PasswordstateCredentialResolverConnectionTypeDescriptor : CredentialResolverConnectionTypeDescriptor
    {
        public override CredentialResolverConnectionType ConnectionType
        {
            get { return CredentialResolverConnectionType.Passwordstate; }
        }

        public override string Name
        {
            get { return "Passwordstate"; }
        }
    }
}
