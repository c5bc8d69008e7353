namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The result of saving the online account.
    /// </summary>
    public enum RDMOSaveAccountResult
    {
        Success,
        Error
    }
}
