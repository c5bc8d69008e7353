namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Which overrides of an entry are edited or applied: none, the user's (local), the data source's (global) or both.
    /// </summary>
    public enum ConnectionOverrideMode
    {
        None,
        Local,
        Global,
        LocalAndGlobal
    }
}
