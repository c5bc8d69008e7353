namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Where Windows key combinations go during a remote desktop session.
    /// </summary>
    public enum KeyboardHook
    {
        FullScreenOnly,
        No,
        Yes
    }
}
