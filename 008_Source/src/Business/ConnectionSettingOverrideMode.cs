namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Which overrides an entry has.
    /// </summary>
    public enum ConnectionSettingOverrideMode
    {
        None,
        Local,
        Global,
        Both
    }
}
