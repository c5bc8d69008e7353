namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IOfflineService : IService
    {
        bool IsOffline { get; }

        void SetUserOverrides(string content);
    }
}
