namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The Proxy Server entry type.
    /// </summary>
    public class ProxyServerConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public override ConnectionType ConnectionType => ConnectionType.ProxyServer;

        public override string Name => "Proxy Server";

        public override int DefaultPort => 8080;
    }
}
