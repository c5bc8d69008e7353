namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The result of applying a licence key to an online data source.
    /// </summary>
    public enum RDMOApplyLicenseResult
    {
        Success,
        InvalidLicenseKey,
        Error
    }
}
