namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The private key an entry carries.
    /// </summary>
    public class DataPrivateKey
    {
        public string PrivateKey { get; set; }

        public string Passphrase { get; set; }

        public string PrivateKeyConnectionID { get; set; }

        public string PrivateKeyFileName { get; set; }

        public string PrivateKeyData { get; set; }

        public string PrivateKeyOverridePassword { get; set; }

        public string PrivateKeyOverrideUsername { get; set; }

        public string PrivateKeyPassPhrase { get; set; }

        public bool PrivateKeyPromptForPassPhrase { get; set; }

        public PrivateKeyType PrivateKeyType { get; set; }

        public static bool IsEqual(DataPrivateKey first, DataPrivateKey second)
        {
            if (first == null || second == null)
            {
                return first == second;
            }

            return first.PrivateKeyConnectionID == second.PrivateKeyConnectionID
                && first.PrivateKeyFileName == second.PrivateKeyFileName
                && first.PrivateKeyData == second.PrivateKeyData
                && first.PrivateKeyOverridePassword == second.PrivateKeyOverridePassword
                && first.PrivateKeyOverrideUsername == second.PrivateKeyOverrideUsername
                && first.PrivateKeyPassPhrase == second.PrivateKeyPassPhrase
                && first.PrivateKeyPromptForPassPhrase == second.PrivateKeyPromptForPassPhrase
                && first.PrivateKeyType == second.PrivateKeyType;
        }
    }
}
