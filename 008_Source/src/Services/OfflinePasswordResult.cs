namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The answer to the offline password prompt.
    /// </summary>
    public class OfflinePasswordResult
    {
        public bool Canceled { get; set; }

        public string Password { get; set; }
    }
}
