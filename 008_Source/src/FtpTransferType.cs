namespace Daldevel.RemoteDesktopManager
{
    public enum FtpTransferType
    {
        Binary,
        ASCII,
    }
}
