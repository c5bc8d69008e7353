namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The Web Browser (http/https) entry type.
    /// </summary>
    public class WebBrowserConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public override ConnectionType ConnectionType => ConnectionType.WebBrowser;

        public override string Name => "Web Browser (http/https)";

        public override bool HostIsUrl => true;
    }
}
