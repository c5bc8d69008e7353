namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The Splunk entry type.
    /// </summary>
    public class SplunkConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public override ConnectionType ConnectionType => ConnectionType.Splunk;

        public override string Name => "Splunk";

        public override int DefaultPort => 8089;

        public override bool HostIsUrl => true;
    }
}
