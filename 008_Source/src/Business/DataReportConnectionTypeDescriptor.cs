namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The Data Report entry type.
    /// </summary>
    public class DataReportConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public override ConnectionType ConnectionType => ConnectionType.DataReport;

        public override string Name => "Data Report";

        public override bool SupportCredentials => false;

        public override bool SupportOpen => false;
    }
}
