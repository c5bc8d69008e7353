namespace Daldevel.RemoteDesktopManager.Business
{
    public class CyberArkAimCredentialResolverConnectionTypeDescriptor : CredentialResolverConnectionTypeDescriptor
    {
        public override CredentialResolverConnectionType ConnectionType
        {
            get { return CredentialResolverConnectionType.CyberArkPasswordSDKCredentialResolver; }
        }

        public override string Name
        {
            get { return "CyberArk AIM"; }
        }
    }
}
