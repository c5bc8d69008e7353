/*
 * Exposes diagnostic report creation as a service by forwarding to the static DiagnosticManager,
 * and the class keeps no state of its own.
 */
namespace Daldevel.RemoteDesktopManager.Services
{
    public class DiagnosticService : IDiagnosticService
    {
        public DiagnosticService()
        {
        }

        public string ServiceName { get { return "DiagnosticService"; } }

        public string CreateDiagnosticReport()
        {
            return RemoteDesktopManager.Managers.DiagnosticManager.CreateDiagnosticReport();
        }
    }
}
