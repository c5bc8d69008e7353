namespace Daldevel.RemoteDesktopManager.Business
{
    public class GoogleChromeCredentialResolverConnectionTypeDescriptor : CredentialResolverConnectionTypeDescriptor
    {
        public override CredentialResolverConnectionType ConnectionType
        {
            get { return CredentialResolverConnectionType.GoogleChrome; }
        }

        public override string Name
        {
            get { return "Google Chrome"; }
        }
    }
}
