namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>What the app keeps to check a password while offline.</summary>
    public class SecurityInfo
    {
        public string OfflineHash { get; set; }

        public string OfflineUser { get; set; }
    }
}
