namespace Daldevel.RemoteDesktopManager.Business
{
    public class CredentialsConnection
    {
        public CredentialResolverConnectionType CredentialType { get; set; }

        public string CredentialConnectionID { get; set; }

        public string PersonalCredentialConnectionID { get; set; }

        public PasswordListItem[] PasswordList { get; set; }
    }
}
