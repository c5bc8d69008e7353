namespace Daldevel.RemoteDesktopManager.Business
{
    public class CredentialsConnection
    {
        public CredentialResolverConnectionType CredentialType { get; set; }
    }
}
