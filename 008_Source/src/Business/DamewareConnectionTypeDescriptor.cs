namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The Dameware Mini Remote Control entry type.
    /// </summary>
    public class DamewareConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public override ConnectionType ConnectionType => ConnectionType.Dameware;

        public override string Name => "Dameware Mini Remote Control";

        public override int DefaultPort => 6129;
    }
}
