namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The VNC entry type.
    /// </summary>
    public class VNCConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public override ConnectionType ConnectionType => ConnectionType.VNC;

        public override string Name => "VNC";

        public override int DefaultPort => 5900;
    }
}
