namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// What the browser extension is given for an entry: the address it fills the login form on.
    /// </summary>
    public class BrowserExtensionMetaData
    {
        public string Url { get; set; }
    }
}
