namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Which favorites are shown: the user's own (local), the data source's (shared), both, or the legacy list.
    /// </summary>
    public enum FavoriteView
    {
        Both,
        Local,
        Shared,
        Legacy
    }
}
