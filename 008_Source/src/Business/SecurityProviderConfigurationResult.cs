using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The outcome of configuring a security provider for a data source: the provider settings to keep with the
    /// data source's settings.
    /// </summary>
    public class SecurityProviderConfigurationResult
    {
        public SecurityProviderConfigurationResult(IConnectionDataSource dataSource, bool success, string configuration)
        {
            DataSource = dataSource;
            Success = success;
            Configuration = configuration;
        }

        public IConnectionDataSource DataSource { get; private set; }

        public bool Success { get; private set; }

        public string Configuration { get; private set; }

        public virtual void Persist()
        {
        }
    }
}
