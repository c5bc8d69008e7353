namespace Daldevel.RemoteDesktopManager.Business
{
    public enum IntelligentCacheAction
    {
        None,
        Add,
        AddAndSave,
        Delete,
        DisposeOnly,
        GetFromConnection,
        Normal,
        Remove,
        Shared,
        Unchanged
    }
}
