namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The SSH Tunnel entry type.
    /// </summary>
    public class SshTerminalTunnelConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public override ConnectionType ConnectionType => ConnectionType.SSHTunnel;

        public override string Name => "SSH Tunnel";

        public override int DefaultPort => 22;
    }
}
