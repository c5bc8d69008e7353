namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The TFTP entry type.
    /// </summary>
    public class NativeTftpConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public override ConnectionType ConnectionType => ConnectionType.Tftp;

        public override string Name => "TFTP";

        public override int DefaultPort => 69;
    }
}
