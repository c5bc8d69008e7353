/*
 * Adapts the static AutoOpenManager to IAutoOpenService; Process forwards to it and nothing is
 * kept here.
 */
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services
{
    public class AutoOpenService : IAutoOpenService
    {
        public string ServiceName => $"{nameof(AutoOpenService)}";

        public void Process()
        {
            AutoOpenManager.Process();
        }
    }
}
