namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Works out the user name, domain, password and private key that an entry's credentials stand for.
    /// </summary>
    public abstract class CredentialResolver
    {
        protected CredentialResolver(CredentialsConnection credentials)
        {
            Credentials = credentials;
            CanUseInsecure = credentials == null || credentials.CanUseInsecure;
        }

        public CredentialsConnection Credentials { get; private set; }

        public CredentialResolveMode CredentialResolveMode { get; set; }

        public string UserName { get; protected set; }

        public string Domain { get; protected set; }

        public string Password { get; protected set; }

        public string Description { get; protected set; }

        public DataPrivateKey DataPrivateKey { get; protected set; }

        public bool CanUseInsecure { get; protected set; }

        public virtual void InjectDynamicValue(CredentialsConnection credentials, Connection owner, CredentialRepositoryDestination destination)
        {
        }

        /// <summary>
        /// Resolves the credentials for the owner entry; false when they can't be had.
        /// </summary>
        public abstract bool Execute(CredentialsConnection credentials, Connection owner, CredentialRepositoryDestination destination);

        public virtual bool HasPromptForCredentials(Connection connection)
        {
            return Credentials != null && Credentials.PromptForPassword;
        }

        protected bool SetFrom(CredentialInfo info)
        {
            if (info == null)
            {
                return false;
            }

            UserName = info.UserName;
            Domain = info.Domain;
            Password = info.Password;
            Description = info.Description;
            CanUseInsecure = info.CanUseInsecure;
            var key = new DataPrivateKey { PrivateKeyConnectionID = info.PrivateKeyConnectionID, PrivateKeyFileName = info.PrivateKeyFileName, PrivateKeyData = info.PrivateKeyData, PrivateKeyOverridePassword = info.PrivateKeyOverridePassword, PrivateKeyOverrideUsername = info.PrivateKeyOverrideUsername, PrivateKeyPassPhrase = info.PrivateKeyPassPhrase, PrivateKeyPromptForPassPhrase = info.PrivateKeyPromptForPassPhrase, PrivateKeyType = (PrivateKeyType)info.PrivateKeyType };
            DataPrivateKey = DataPrivateKey.IsEqual(key, new DataPrivateKey()) ? null : key;
            return true;
        }
    }
}
