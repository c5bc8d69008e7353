namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IPingService : IService
    {
        string LocalIP { get; }

        string ResolveHostIP(string hostname);

        string ResolveHostIPWithTimeout(string host, int msTimeout);

        string ResolveHostname(string hostname);

        bool WakeUp(Business.Connection connection);
    }
}
