using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// A session shown inside the application.
    /// </summary>
    public interface IEmbeddedConnectionConnected
    {
        Connection Connection { get; }
    }
}
