namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The diagnostic report of the application.
    /// </summary>
    public interface IDiagnosticService : IService
    {
        string CreateDiagnosticReport();
    }
}
