namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The answer of the registration service.
    /// </summary>
    public enum ValidateLicenseOnlineResult
    {
        Success,
        Error,
        InvalidFormat,
        ValidationFailed
    }
}
