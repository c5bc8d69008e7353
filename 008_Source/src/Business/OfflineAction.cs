namespace Daldevel.RemoteDesktopManager.Business
{
    public enum OfflineAction
    {
        None,
        Add,
        Added,
        Delete,
        Edit,
        MissingGroupMethod,
        Update,
        Updated
    }
}
