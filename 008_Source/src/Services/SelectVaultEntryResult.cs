namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The answer to a password-vault entry picker: the ID of the entry chosen, or canceled.
    /// </summary>
    public class SelectVaultEntryResult
    {
        public bool Canceled { get; set; }

        public string UuId { get; set; }
    }
}
