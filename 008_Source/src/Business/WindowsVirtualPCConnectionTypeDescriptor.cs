namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The Windows Virtual PC entry type.
    /// </summary>
    public class WindowsVirtualPCConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public override ConnectionType ConnectionType => ConnectionType.WindowsVirtualPC;

        public override string Name => "Windows Virtual PC";
    }
}
