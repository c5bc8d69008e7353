namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The X Window entry type.
    /// </summary>
    public class XWindowConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public override ConnectionType ConnectionType => ConnectionType.XWindow;

        public override string Name => "X Window";

        public override int DefaultPort => 6000;
    }
}
