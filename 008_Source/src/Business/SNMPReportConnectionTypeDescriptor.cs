namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The SNMP Report entry type.
    /// </summary>
    public class SNMPReportConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public override ConnectionType ConnectionType => ConnectionType.SNMPReport;

        public override string Name => "SNMP Report";

        public override int DefaultPort => 161;
    }
}
