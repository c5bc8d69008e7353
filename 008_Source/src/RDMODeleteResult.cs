namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The result of a deletion on the online service.
    /// </summary>
    public enum RDMODeleteResult
    {
        Success,
        Error,
        NotFound,
        AccessDenied
    }
}
