namespace Daldevel.RemoteDesktopManager.Business
{
    public class PasswordListResolverConnectionTypeDescriptor : CredentialResolverConnectionTypeDescriptor
    {
        public override CredentialResolverConnectionType ConnectionType
        {
            get { return CredentialResolverConnectionType.PasswordList; }
        }

        public override string Name
        {
            get { return "Password List"; }
        }

        public override CredentialResolver CreateResolver(CredentialsConnection credentials)
        {
            return new DefaultCredentialResolver(credentials);
        }
    }
}
