namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// How a remote desktop fits the window.
    /// </summary>
    public enum RDPScreenSizingMode
    {
        Default,
        ScaledToScreen
    }
}
