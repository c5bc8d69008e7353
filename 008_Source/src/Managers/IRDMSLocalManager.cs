namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Administers a team server's database directly, on the server's machine.
    /// </summary>
    public interface IRDMSLocalManager : ISecurityManager, System.IDisposable
    {
    }
}
