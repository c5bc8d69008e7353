namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The credentials resolved for an entry.
    /// </summary>
    public class CredentialInfo
    {
        public string UserName { get; set; }

        public string Domain { get; set; }

        public string Password { get; set; }

        public string PrivateKeyConnectionID { get; set; }

        public string PrivateKeyFileName { get; set; }

        public string PrivateKeyData { get; set; }

        public string PrivateKeyOverridePassword { get; set; }

        public string PrivateKeyOverrideUsername { get; set; }

        public string PrivateKeyPassPhrase { get; set; }

        public string Description { get; set; }

        public bool PrivateKeyPromptForPassPhrase { get; set; }

        public int PrivateKeyType { get; set; }

        public bool CanUseInsecure { get; set; } = true;
    }
}
