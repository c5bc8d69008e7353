namespace Daldevel.RemoteDesktopManager.Business
{
    public class StickyPasswordCredentialResolverConnectionTypeDescriptor : CredentialResolverConnectionTypeDescriptor
    {
        public override CredentialResolverConnectionType ConnectionType
        {
            get { return CredentialResolverConnectionType.StickyPasswordCredentialResolver; }
        }

        public override string Name
        {
            get { return "Sticky Password"; }
        }

        public override CredentialResolver CreateResolver(CredentialsConnection credentials)
        {
            return new StickyPasswordCredentialResolver(credentials);
        }
    }
}
