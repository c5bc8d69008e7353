namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The Dell iDRAC entry type.
    /// </summary>
    public class IDracConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public override ConnectionType ConnectionType => ConnectionType.IDrac;

        public override string Name => "Dell iDRAC";

        public override int DefaultPort => 443;
    }
}
