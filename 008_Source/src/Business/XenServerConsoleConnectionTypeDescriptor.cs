namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The XenServer Console entry type.
    /// </summary>
    public class XenServerConsoleConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public override ConnectionType ConnectionType => ConnectionType.XenServer;

        public override string Name => "XenServer Console";

        public override int DefaultPort => 443;
    }
}
