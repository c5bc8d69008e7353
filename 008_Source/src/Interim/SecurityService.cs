namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The members of SecurityService (RemoteDesktopManager.AddOn.Android/generated/Services/SecurityService.cs) that the online data source calls.
    /// </summary>
    public class SecurityService : ISecurityService
    {
        public string ServiceName => "SecurityService";

        public string OfflineHash
        {
            get { return RemoteDesktopManager.Managers.SecurityManager.OfflineHash; }
            set { RemoteDesktopManager.Managers.SecurityManager.OfflineHash = value; }
        }

        public string OfflineUserName
        {
            get { return RemoteDesktopManager.Managers.SecurityManager.OfflineUserName; }
            set { RemoteDesktopManager.Managers.SecurityManager.OfflineUserName = value; }
        }
    }
}
