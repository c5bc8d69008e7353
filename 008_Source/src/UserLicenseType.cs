namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The kind of a user licence of an online account.
    /// </summary>
    public enum UserLicenseType
    {
        None,
        Soft,
        Hard
    }
}
