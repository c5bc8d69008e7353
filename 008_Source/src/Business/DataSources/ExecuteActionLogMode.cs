namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>Where a failed call to the team server is logged.</summary>
    public enum ExecuteActionLogMode
    {
        Default,
        None,
        Event,
        Profiler
    }
}
