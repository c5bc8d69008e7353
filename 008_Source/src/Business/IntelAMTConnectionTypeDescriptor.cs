namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The Intel AMT entry type.
    /// </summary>
    public class IntelAMTConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public override ConnectionType ConnectionType => ConnectionType.IntelAMT;

        public override string Name => "Intel AMT";

        public override int DefaultPort => 16992;
    }
}
