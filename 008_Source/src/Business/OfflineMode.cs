namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// What a data source may do offline; the modes combine (a mode is allowed when all its flags are set).
    /// </summary>
    [System.Flags]
    public enum OfflineMode
    {
        None = 0,
        ReadOnly = 1,
        ReadWrite = 2 | ReadOnly,
        Cache = 4,
        ConnectionCache = 8,
        AllowAll = ReadWrite | Cache | ConnectionCache,
        Full = AllowAll,
        AllowReadWrite = ReadWrite,
        OfflineRead = ReadOnly,
        offline = ReadOnly,
        ExcludeCredential = 16 | ReadWrite,
        Disable = 32,
        Auto = 64,
        AskFirstTime = 128,
        UserChoice = 256,
        Default = 512,
    }
}
