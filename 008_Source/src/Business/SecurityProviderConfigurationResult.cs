using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The outcome of configuring a security provider for a data source: the configuration text the data source keeps.
    /// </summary>
    public class SecurityProviderConfigurationResult
    {
        public SecurityProviderConfigurationResult(IConnectionDataSource dataSource, bool success, string configuration)
        {
            DataSource = dataSource;
            Success = success;
            Configuration = configuration;
        }

        public string Configuration { get; }

        public IConnectionDataSource DataSource { get; }

        public bool Success { get; }

        public virtual void Persist()
        {
        }
    }
}
