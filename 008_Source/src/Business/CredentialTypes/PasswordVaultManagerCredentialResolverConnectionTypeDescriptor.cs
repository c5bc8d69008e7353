namespace Daldevel.RemoteDesktopManager.Business
{
    public class PasswordVaultManagerCredentialResolverConnectionTypeDescriptor : CredentialResolverConnectionTypeDescriptor
    {
        public override CredentialResolverConnectionType ConnectionType
        {
            get { return CredentialResolverConnectionType.DaldevelPWMang; }
        }

        public override string Name
        {
            get { return "Password Vault Manager"; }
        }
    }
}
