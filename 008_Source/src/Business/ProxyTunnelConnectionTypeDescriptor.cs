namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The Proxy Tunnel entry type.
    /// </summary>
    public class ProxyTunnelConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public override ConnectionType ConnectionType => ConnectionType.ProxyTunnel;

        public override string Name => "Proxy Tunnel";

        public override int DefaultPort => 1080;
    }
}
