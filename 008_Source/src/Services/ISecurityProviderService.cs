using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface ISecurityProviderService : IService
    {
        ISecurityProvider Provider { get; }

        ISecurityProvider[] Providers { get; }

        SecurityProviderConfigurationResult ConfigureSharedPasswordProvider(SharedPasswordSecurityProvider provider, IConnectionDataSource dataSource);

        bool ConfigureClientSharedPasswordProvider(SharedPasswordSecurityProvider provider, IConnectionDataSource dataSource, SharedPasswordSecurityProviderConfiguration configuration, bool persist);

        string GetConfigurationPath(IConnectionDataSource dataSource);

        SecurityProviderConfigurationResult ConfigureSharedPasswordProviderLegacy(SharedPasswordSecurityProviderLegacy provider, IConnectionDataSource dataSource);

        bool ConfigureClientSharedPasswordProviderLegacy(SharedPasswordSecurityProviderLegacy provider, IConnectionDataSource dataSource, SharedPasswordSecurityProviderConfigurationLegacy configuration, bool persist);
    }
}
