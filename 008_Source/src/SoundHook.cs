namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Where the sound of a remote desktop plays (the value an .rdp file writes after "audiomode:i:"); the second names
    /// are the remote desktop client's.
    /// </summary>
    public enum SoundHook
    {
        BringToThisComputer = 0,
        LeaveAtRemoteComputer = 1,
        DoNotPlay = 2,
        Alter = BringToThisComputer,
        SoundRoutedOnServer = LeaveAtRemoteComputer,
        SoundRoutedOnClient = DoNotPlay
    }
}
