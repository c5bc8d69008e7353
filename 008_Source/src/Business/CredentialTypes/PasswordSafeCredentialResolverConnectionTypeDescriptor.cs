namespace Daldevel.RemoteDesktopManager.Business
{
    public class PasswordSafeCredentialResolverConnectionTypeDescriptor : CredentialResolverConnectionTypeDescriptor
    {
        public override CredentialResolverConnectionType ConnectionType
        {
            get { return CredentialResolverConnectionType.PasswordSafe; }
        }

        public override string Name
        {
            get { return "Password Safe"; }
        }
    }
}
