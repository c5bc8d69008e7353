namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>
    /// How a database user's password hash is stored: salted MD5 (databases before version 306) or SHA-256.
    /// </summary>
    public enum UserEntityPasswordFormat
    {
        MD5 = 0,
        Md5 = MD5,
        SHA256 = 1,
        Sha256 = SHA256
    }
}
