namespace Daldevel.RemoteDesktopManager.Business
{
    public class CredentialsConnection
    {
        public CredentialResolverConnectionType CredentialType { get; set; }

        public string CredentialConnectionID { get; set; }

        public string PersonalCredentialConnectionID { get; set; }

        public PasswordListItem[] PasswordList { get; set; }

        public string UserName { get; set; }

        public string Domain { get; set; }

        public string Password { get; set; }

        public string ConnectionSubType { get; set; }

        public bool CanUseInsecure { get; set; }

        public bool PromptForPassword { get; set; }
    }
}
