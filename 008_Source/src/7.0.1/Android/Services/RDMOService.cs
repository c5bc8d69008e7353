/*
 * Forwards the RDMO backup features to RemoteDesktopManager.Managers.RDMOManager: login state,
 * account creation, making a backup, listing a data source's backup history and restoring from it.
 * Each call returns the manager's result unchanged, and no state is kept here.
 */
namespace Daldevel.RemoteDesktopManager.Services
{
    public class RDMOService : IRDMOService
    {
        public bool IsLogged
        {
            get
            {
                return RemoteDesktopManager.Managers.RDMOManager.IsLogged;
            }
        }

        public string ServiceName
        {
            get
            {
                return "RDMOService";
            }
        }

        /// <summary>
        /// connections arrives already as a string. entryCount and itemCount travel beside it
        /// without being checked against it in this method, and manualBackup is forwarded
        /// unchanged.
        /// </summary>
        public RDMOSaveBackupResult Backup(Business.DataSources.BaseConnectionDataSource dataSource, string connections, int entryCount, int itemCount, bool manualBackup)
        {
            return RemoteDesktopManager.Managers.RDMOManager.Backup(dataSource, connections, entryCount, itemCount, manualBackup);
        }

        public RDMOCreateAccountResult CreateAccount(Business.Entities.RDMOCreateAccountInfo createAccountInfo)
        {
            return RemoteDesktopManager.Managers.RDMOManager.CreateAccount(createAccountInfo);
        }

        public Business.Entities.RDMOBackupHistory[] GetBackupHistory(string dataSourceName)
        {
            return RemoteDesktopManager.Managers.RDMOManager.GetBackupHistory(dataSourceName);
        }

        /// <summary>
        /// Takes the same dataSourceName as GetBackupHistory and returns the restored entries as a
        /// Connection array.
        /// </summary>
        public Business.Connection[] Restore(string dataSourceName, int historyId)
        {
            return RemoteDesktopManager.Managers.RDMOManager.Restore(dataSourceName, historyId);
        }
    }
}
