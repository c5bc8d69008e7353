namespace Daldevel.RemoteDesktopManager
{
    public enum ProfilerLevel
    {
        NONE,
        Default,
        Normal,
        Low,
        Medium,
        Progress,
        Detail,
        Detailed,
        Diagnostic,
        Debug,
        Critical,
        SLOW,
        EXCESSIVE,
        Statistics,
        LoadUnload,
        OfflineManager,
    }
}
