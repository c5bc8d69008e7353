namespace Daldevel.RemoteDesktopManager.Business
{
    public enum RDPVideoPlaybackMode
    {
        Disabled,
        Enabled,
        Medium
    }
}
