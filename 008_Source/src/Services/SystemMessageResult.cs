namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The user's answer to a data source's system message.
    /// </summary>
    public class SystemMessageResult
    {
        public bool DontShowMessageAgain { get; set; }
    }
}
