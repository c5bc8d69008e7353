namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The Hyper-V Console entry type.
    /// </summary>
    public class HyperVConsoleConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public override ConnectionType ConnectionType => ConnectionType.Hyperv;

        public override string Name => "Hyper-V Console";

        public override int DefaultPort => 2179;
    }
}
