namespace Daldevel.RemoteDesktopManager.Business
{
    public class KeePassCredentialResolverConnectionTypeDescriptor : CredentialResolverConnectionTypeDescriptor
    {
        public override CredentialResolverConnectionType ConnectionType
        {
            get { return CredentialResolverConnectionType.KeePassCredentialResolver; }
        }

        public override string Name
        {
            get { return "KeePass"; }
        }
    }
}
