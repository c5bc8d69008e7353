using Daldevel.RemoteDesktopManager.Services;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Hands out the registered services used by the business layer.
    /// </summary>
    public static class BusinessManager
    {
        public static IEncryptionService EncryptionService => ServiceContainer.Resolve<IEncryptionService>();

        public static ILogService LogService => ServiceContainer.Resolve<ILogService>();

        public static IOptionService OptionService => ServiceContainer.Resolve<IOptionService>();

        public static ISecurityProviderService SecurityProviderService => ServiceContainer.Resolve<ISecurityProviderService>();

        public static IRepositoryService RepositoryService => ServiceContainer.Resolve<IRepositoryService>();

        public static IDataSourceService DataSourceService => ServiceContainer.Resolve<IDataSourceService>();
    }
}
