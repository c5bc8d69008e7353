namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The online account service: sign-in state, online backups, account creation.
    /// </summary>
    public interface IRDMOService : IService
    {
        bool IsLogged { get; }

        RDMOSaveBackupResult Backup(Business.DataSources.BaseConnectionDataSource dataSource, string connections, int entryCount, int itemCount, bool manualBackup);

        RDMOCreateAccountResult CreateAccount(Business.Entities.RDMOCreateAccountInfo createAccountInfo);

        Business.Entities.RDMOBackupHistory[] GetBackupHistory(string dataSourceName);

        Business.Connection[] Restore(string dataSourceName, int historyId);
    }
}
