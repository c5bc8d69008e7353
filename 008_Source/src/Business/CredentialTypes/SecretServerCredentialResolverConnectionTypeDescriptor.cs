namespace Daldevel.RemoteDesktopManager.Business
{
    public class SecretServerCredentialResolverConnectionTypeDescriptor : CredentialResolverConnectionTypeDescriptor
    {
        public override CredentialResolverConnectionType ConnectionType
        {
            get { return CredentialResolverConnectionType.DelineaSecretServerCredentialResolver; }
        }

        public override string Name
        {
            get { return "Secret Server"; }
        }
    }
}
