namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The HP Remote Graphics entry type.
    /// </summary>
    public class HpRGSConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public override ConnectionType ConnectionType => ConnectionType.HpRGS;

        public override string Name => "HP Remote Graphics";

        public override int DefaultPort => 42966;
    }
}
