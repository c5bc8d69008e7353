namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The FTP (Native) entry type.
    /// </summary>
    public class NativeFtpConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public override ConnectionType ConnectionType => ConnectionType.FtpNative;

        public override string Name => "FTP (Native)";

        public override int DefaultPort => 21;
    }
}
