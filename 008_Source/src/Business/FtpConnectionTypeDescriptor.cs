namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The FTP entry type.
    /// </summary>
    public class FtpConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public override ConnectionType ConnectionType => ConnectionType.FtpStfp;

        public override string Name => "FTP";

        public override int DefaultPort => 21;
    }
}
