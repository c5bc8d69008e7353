namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The Inventory Report entry type.
    /// </summary>
    public class InventoryReportConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public override ConnectionType ConnectionType => ConnectionType.InventoryReport;

        public override string Name => "Inventory Report";

        public override bool SupportCredentials => false;

        public override bool SupportOpen => false;
    }
}
