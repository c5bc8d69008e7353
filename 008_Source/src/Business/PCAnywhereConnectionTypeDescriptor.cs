namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The pcAnywhere entry type.
    /// </summary>
    public class PCAnywhereConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public override ConnectionType ConnectionType => ConnectionType.PCAnywhere;

        public override string Name => "pcAnywhere";

        public override int DefaultPort => 5631;
    }
}
