namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The SSH Port Forward entry type.
    /// </summary>
    public class PortForwardConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public override ConnectionType ConnectionType => ConnectionType.PortForward;

        public override string Name => "SSH Port Forward";

        public override int DefaultPort => 22;
    }
}
