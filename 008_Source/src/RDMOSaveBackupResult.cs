namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The result of saving an online backup.
    /// </summary>
    public enum RDMOSaveBackupResult
    {
        Success,
        Error,
        AuthenticationFailure,
        NoSubscription
    }
}
