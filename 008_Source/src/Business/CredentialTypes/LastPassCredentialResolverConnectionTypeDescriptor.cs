namespace Daldevel.RemoteDesktopManager.Business
{
    public class LastPassCredentialResolverConnectionTypeDescriptor : CredentialResolverConnectionTypeDescriptor
    {
        public override CredentialResolverConnectionType ConnectionType
        {
            get { return CredentialResolverConnectionType.LastPassCredentialResolver; }
        }

        public override string Name
        {
            get { return "LastPass"; }
        }

        public override CredentialResolver CreateResolver(CredentialsConnection credentials)
        {
            return new LastPassCredentialResolver(credentials);
        }
    }
}
