namespace Daldevel.RemoteDesktopManager
{
    public enum FtpSecurityType
    {
        None,
        Ssl,
        Tls,
    }
}
