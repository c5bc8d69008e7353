using Daldevel.RemoteDesktopManager.Services;

namespace Daldevel.RemoteDesktopManager.Start
{
    /// <summary>
    /// The application's client on the console: Remote Desktop Manager.
    /// </summary>
    public sealed class ConsoleClient : IBaseClient
    {
        public ApplicationDescriptor ApplicationDescriptor { get; } = new RemoteDesktopManagerDescriptor();

        public string ClientID => "console";

        public bool IsShutDown { get; private set; }

        public void Shutdown()
        {
            IsShutDown = true;
        }
    }
}
