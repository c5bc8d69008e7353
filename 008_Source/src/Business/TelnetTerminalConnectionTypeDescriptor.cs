namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The Telnet entry type.
    /// </summary>
    public class TelnetTerminalConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public override ConnectionType ConnectionType => ConnectionType.Telnet;

        public override string Name => "Telnet";

        public override int DefaultPort => 23;
    }
}
