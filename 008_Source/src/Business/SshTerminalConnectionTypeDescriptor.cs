namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The SSH Shell entry type.
    /// </summary>
    public class SshTerminalConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public override ConnectionType ConnectionType => ConnectionType.SSHShell;

        public override string Name => "SSH Shell";

        public override int DefaultPort => 22;
    }
}
