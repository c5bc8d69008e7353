namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The proxy an FTP or SFTP connection goes through (both spellings the client builders use).
    /// </summary>
    public enum FtpProxyType
    {
        None = 0,
        HTTP_CONNECT = 1,
        Http = 1,
        SOCKS4 = 2,
        Socks4 = 2,
        SOCKS4a = 3,
        Socks4a = 3,
        SOCKS5 = 4,
        Socks5 = 4,
    }
}
