namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The VirtualBox entry type.
    /// </summary>
    public class VirtualBoxConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public override ConnectionType ConnectionType => ConnectionType.VirtualBox;

        public override string Name => "VirtualBox";
    }
}
