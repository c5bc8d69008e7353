namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The HP iLO entry type.
    /// </summary>
    public class ILOConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public override ConnectionType ConnectionType => ConnectionType.ILO;

        public override string Name => "HP iLO";

        public override int DefaultPort => 443;
    }
}
