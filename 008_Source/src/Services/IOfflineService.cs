namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IOfflineService : IService
    {
        bool IsOffline { get; }
    }
}
