namespace Daldevel.RemoteDesktopManager.Services
{
    public class SecurityProviderService : ISecurityProviderService
    {
        public Business.ISecurityProvider Provider
        {
            get
            {
                return RemoteDesktopManager.Managers.SecurityProviderManager.Provider;
            }
        }

        public Business.ISecurityProvider[] Providers
        {
            get
            {
                return RemoteDesktopManager.Managers.SecurityProviderManager.Providers;
            }
        }

        public string ServiceName
        {
            get
            {
                return "SecurityProviderService";
            }
        }
    }
}
