namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The SFTP entry type.
    /// </summary>
    public class SFTPConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public override ConnectionType ConnectionType => ConnectionType.SFTP;

        public override string Name => "SFTP";

        public override int DefaultPort => 22;
    }
}
