namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The WebDAV entry type.
    /// </summary>
    public class WebDavConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public override ConnectionType ConnectionType => ConnectionType.WebDav;

        public override string Name => "WebDAV";

        public override int DefaultPort => 443;
    }
}
