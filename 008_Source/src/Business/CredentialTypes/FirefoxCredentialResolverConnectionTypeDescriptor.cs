namespace Daldevel.RemoteDesktopManager.Business
{
    public class FirefoxCredentialResolverConnectionTypeDescriptor : CredentialResolverConnectionTypeDescriptor
    {
        public override CredentialResolverConnectionType ConnectionType
        {
            get { return CredentialResolverConnectionType.Firefox; }
        }

        public override string Name
        {
            get { return "Firefox"; }
        }
    }
}
