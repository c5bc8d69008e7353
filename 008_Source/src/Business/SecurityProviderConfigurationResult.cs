using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The outcome of configuring a security provider for a data source: whether it was accepted and the configuration text to keep.
    /// </summary>
    public class SecurityProviderConfigurationResult
    {
        public SecurityProviderConfigurationResult(IConnectionDataSource dataSource, bool success, string configuration)
        {
            DataSource = dataSource;
            Success = success;
            Configuration = configuration;
        }

        public IConnectionDataSource DataSource { get; }

        public bool Success { get; }

        public string Configuration { get; }
    }
}
