namespace Daldevel.RemoteDesktopManager.Business
{
    public class PrivateKeyCredentialResolverConnectionTypeDescriptor : CredentialResolverConnectionTypeDescriptor
    {
        public override CredentialResolverConnectionType ConnectionType
        {
            get { return CredentialResolverConnectionType.PrivateKey; }
        }

        public override string Name
        {
            get { return "Private Key"; }
        }

        public override CredentialResolver CreateResolver(CredentialsConnection credentials)
        {
            return new DefaultCredentialResolver(credentials);
        }
    }
}
