namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The result of a save on the online service.
    /// </summary>
    public enum RDMOSaveResult
    {
        Success,
        Error,
        AccessDenied,
        AlreadyExists,
        InvalidData,
        License,
        NotFound,
        SessionMaximumReached,
        License_Expired
    }
}
