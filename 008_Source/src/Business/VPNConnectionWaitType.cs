namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// How the opening of an entry waits for its VPN.
    /// </summary>
    public enum VPNConnectionWaitType
    {
        None,
        MilliSecond,
        DurationInMilliSecond
    }
}
