// The namespace of the application's helpers, which ClipboardService and RDMSHandbookSubDataSource import.
namespace Daldevel.RemoteDesktopManager.Helpers
{
}
