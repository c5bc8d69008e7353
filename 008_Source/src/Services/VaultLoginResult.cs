namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The answer to a password-vault sign-in prompt: the vault's password, or canceled.
    /// </summary>
    public class VaultLoginResult
    {
        public bool Canceled { get; set; }

        public string Passphrase { get; set; }
    }
}
