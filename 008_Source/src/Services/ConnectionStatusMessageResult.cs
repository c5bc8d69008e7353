namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The status message the user gave an entry, or that the user cancelled.
    /// </summary>
    public class ConnectionStatusMessageResult
    {
        public bool Canceled { get; set; }

        public string Message { get; set; }
    }
}
