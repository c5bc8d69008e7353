namespace Daldevel.RemoteDesktopManager.Business
{
    public class ZohoVaultCredentialResolverConnectionTypeDescriptor : CredentialResolverConnectionTypeDescriptor
    {
        public override CredentialResolverConnectionType ConnectionType
        {
            get { return CredentialResolverConnectionType.ZohoVaultCredentialResolver; }
        }

        public override string Name
        {
            get { return "Zoho Vault"; }
        }

        public override CredentialResolver CreateResolver(CredentialsConnection credentials)
        {
            return new ZohoVaultCredentialResolver(credentials);
        }
    }
}
