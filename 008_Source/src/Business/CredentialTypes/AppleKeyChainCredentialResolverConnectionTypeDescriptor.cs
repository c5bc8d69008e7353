namespace Daldevel.RemoteDesktopManager.Business
{
    public class AppleKeyChainCredentialResolverConnectionTypeDescriptor : CredentialResolverConnectionTypeDescriptor
    {
        public override CredentialResolverConnectionType ConnectionType
        {
            get { return CredentialResolverConnectionType.AppleKeyChain; }
        }

        public override string Name
        {
            get { return "Apple Keychain"; }
        }
    }
}
