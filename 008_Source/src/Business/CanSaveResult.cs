namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Whether the user may save (add, edit or delete) entries in a place.
    /// </summary>
    public enum CanSaveResult
    {
        Allowed,
        Denied
    }
}
