namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The signed-in user's security values kept for offline use.
    /// </summary>
    public interface ISecurityService : IService
    {
        string OfflineHash { get; set; }

        string OfflineUserName { get; set; }
    }
}
