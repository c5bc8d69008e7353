/*
 * Console service that does nothing here: Reset has an empty body, and Run returns null for any
 * arguments.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Consoles.External;

namespace Daldevel.RemoteDesktopManager.Services
{
    public class ConsoleService : IConsoleService
    {
        public string ServiceName { get { return "Console Service"; } }

        public void Reset()
        {
        }

        public int? Run(string[] args)
        {
            return null;
        }
    }
}
