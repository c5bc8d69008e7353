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
            get { return Managers.SecurityManager.OfflineHash; }
            set { Managers.SecurityManager.OfflineHash = value; }
        }

        public string OfflineUserName
        {
            get { return Managers.SecurityManager.OfflineUserName; }
            set { Managers.SecurityManager.OfflineUserName = value; }
        }
    }
}
