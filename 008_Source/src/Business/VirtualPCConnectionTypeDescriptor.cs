namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The Microsoft Virtual PC entry type.
    /// </summary>
    public class VirtualPCConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public override ConnectionType ConnectionType => ConnectionType.VirtualPC;

        public override string Name => "Microsoft Virtual PC";
    }
}
