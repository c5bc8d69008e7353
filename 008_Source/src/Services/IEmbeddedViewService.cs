namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The sessions shown inside the application.
    /// </summary>
    public interface IEmbeddedViewService : IService
    {
        IEmbeddedConnectionConnected[] EmbeddedConnectionsConnected { get; }

        int ConnectionCount { get; }
    }
}
