namespace Daldevel.RemoteDesktopManager.Business
{
    public class ConnectionStringCredentialResolverConnectionTypeDescriptor : CredentialResolverConnectionTypeDescriptor
    {
        public override CredentialResolverConnectionType ConnectionType
        {
            get { return CredentialResolverConnectionType.ValidateConnectionStringCredentialType; }
        }

        public override string Name
        {
            get { return "Connection String"; }
        }

        public override CredentialResolver CreateResolver(CredentialsConnection credentials)
        {
            return new DefaultCredentialResolver(credentials);
        }
    }
}
