namespace Daldevel.RemoteDesktopManager.Business
{
    public enum OfflineMode
    {
        None,
        Disable,
        ReadOnly,
        OfflineRead,
        ReadWrite,
        AllowReadWrite,
        AllowAll,
        Full,
        Cache,
        ConnectionCache,
        ExcludeCredential,
        Auto,
        AskFirstTime,
        UserChoice,
        offline,
        Default,
    }
}
