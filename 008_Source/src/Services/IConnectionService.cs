namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The current data source.
    /// </summary>
    public interface IConnectionService : IService
    {
        Business.DataSources.BaseConnectionDataSource DataSource { get; }

        void SaveConnection(Business.DataSources.BaseConnectionDataSource connectionDataSource, Business.Connection connection, Business.Connection original = null, Business.ConnectionDataSourceDestination destination = Business.ConnectionDataSourceDestination.Datasource, bool refreshTreeWhenOffline = true);

        bool IsReady { get; }

        bool RefreshConnections();

        Business.Connection[] Connections { get; }

        Business.Connection[] Groups { get; }


        Business.Connectors.Results.ConnectionResult OpenConnection(Business.Connection connection, OpenConnectionMode mode);

        Business.Connection Prepare(Business.Connection connection, bool applyCredentials, bool applyAlternate, bool applyVPN, bool copy = true, bool applyOverrideCredentials = true, CredentialResolveMode credentialResolveMode = CredentialResolveMode.ALL);
    }
}
