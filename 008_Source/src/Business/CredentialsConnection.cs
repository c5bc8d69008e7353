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

        public CredentialEntryAction DefaultAction { get; set; }

        public DataPrivateKey PrivateKey { get; set; }

        public DataConnectionString ConnectionString { get; set; }

        public bool PromptForCredential { get; set; }

        public DataPrivateKey ToPrivateKey()
        {
            return PrivateKey ?? new DataPrivateKey();
        }

        public void SetPrivateKey(DataPrivateKey privateKey)
        {
            PrivateKey = privateKey;
        }

        public DataConnectionString ToConnectionString()
        {
            return ConnectionString ?? new DataConnectionString();
        }

        public void SetConnectionString(DataConnectionString connectionString)
        {
            ConnectionString = connectionString;
        }

        public CredentialsConnection Clone()
        {
            return (CredentialsConnection)MemberwiseClone();
        }

        public string OnePasswordDatabase { get; set; }

        public string OnePasswordMasterPassword { get; set; }

        public string OnePasswordEntry { get; set; }

        public string ClearTextConnectionString { get; set; }

        public LastPassModeType LastPassMode { get; set; }

        public string LastPassAccountName { get; set; }

        public string LastPassPassword { get; set; }

        public string LastPassName { get; set; }

        public bool LastPassAlwaysPromptForPassword { get; set; }

        public LastPassTwoFactorAuthenticationType LastPassTwoFactorAuthenticationMode { get; set; }

        public string PasswordBoxAccountName { get; set; }

        public string PasswordBoxPassword { get; set; }

        public string PasswordBoxName { get; set; }

        public bool PasswordBoxAlwaysPromptForPassword { get; set; }

        public string ZohoVaultAccountName { get; set; }

        public string ZohoVaultPassword { get; set; }

        public string ZohoVaultPassphrase { get; set; }

        public string ZohoVaultName { get; set; }

        public string StickyPasswordAccountName { get; set; }

        public string StickyPasswordPassword { get; set; }

        public string StickyPasswordName { get; set; }
    }
}
