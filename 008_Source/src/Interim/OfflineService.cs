using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The members of OfflineService (Services.Android/OfflineService.cs) that the built files call.
    /// </summary>
    public class OfflineService : IOfflineService
    {
        public bool IsOffline => OfflineManager.IsOffline;

        public string ServiceName => nameof(OfflineService);

        public void SetUserOverrides(string content)
        {
            OfflineManager.SetUserOverrides(content);
        }
    }
}
