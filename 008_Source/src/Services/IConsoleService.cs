namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// Runs the application from a command line.
    /// </summary>
    public interface IConsoleService : IService
    {
        void Reset();

        int? Run(string[] args);
    }
}
