namespace Daldevel.RemoteDesktopManager.Business
{
    public class DefaultCredentialResolverConnectionTypeDescriptor : CredentialResolverConnectionTypeDescriptor
    {
        public override CredentialResolverConnectionType ConnectionType
        {
            get { return CredentialResolverConnectionType.Null; }
        }

        public override string Name
        {
            get { return "Default"; }
        }

        public override CredentialResolver CreateResolver(CredentialsConnection credentials)
        {
            return new DefaultCredentialResolver(credentials);
        }
    }
}
