// The namespace of the external consoles, which ConsoleService imports.
namespace Daldevel.RemoteDesktopManager.Business.Consoles.External
{
}
