namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Where Windows key combinations go during a remote desktop session (the value an .rdp file writes after
    /// "keyboardhook:i:"); the second names are the remote desktop client's.
    /// </summary>
    public enum KeyboardHook
    {
        No = 0,
        Yes = 1,
        FullScreenOnly = 2,
        LocalComputer = No,
        RemoteSession = Yes,
        FullScreenClient = FullScreenOnly
    }
}
