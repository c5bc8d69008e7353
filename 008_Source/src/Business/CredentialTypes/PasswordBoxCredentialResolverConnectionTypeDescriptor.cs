namespace Daldevel.RemoteDesktopManager.Business
{
    public class PasswordBoxCredentialResolverConnectionTypeDescriptor : CredentialResolverConnectionTypeDescriptor
    {
        public override CredentialResolverConnectionType ConnectionType
        {
            get { return CredentialResolverConnectionType.PasswordBoxCredentialResolver; }
        }

        public override string Name
        {
            get { return "PasswordBox"; }
        }

        public override CredentialResolver CreateResolver(CredentialsConnection credentials)
        {
            return new PasswordBoxCredentialResolver(credentials);
        }
    }
}
