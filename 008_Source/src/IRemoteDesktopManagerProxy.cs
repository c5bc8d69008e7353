namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The application as an outside program drives it (none on this platform).
    /// </summary>
    public interface IRemoteDesktopManagerProxy
    {
    }
}
