namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Where the sound of a remote desktop plays.
    /// </summary>
    public enum SoundHook
    {
        BringToThisComputer,
        DoNotPlay,
        LeaveAtRemoteComputer
    }
}
