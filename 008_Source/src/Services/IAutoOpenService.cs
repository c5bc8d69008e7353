namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// Opens the entries marked to open when the application starts.
    /// </summary>
    public interface IAutoOpenService : IService
    {
        void Process();
    }
}
