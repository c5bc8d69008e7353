namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The VMware Console entry type.
    /// </summary>
    public class VMwareConsoleConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public override ConnectionType ConnectionType => ConnectionType.VirtualConsole;

        public override string Name => "VMware Console";

        public override int DefaultPort => 902;
    }
}
