/*
 * Private-vault variant of the online drive data source that answers its internet check from
 * PingManager's active-connection flag.
 */
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services
{
    public class PrivateVaultDaldevelOnlineDriveConnectionDataSource: DaldevelOnlineDriveConnectionDataSource
    {
        protected override bool IsInternetConnected() => PingManager.HasActiveInternetConnection;
    }
}
