/*
 * Presents the static DataSourceManager as the IDataSourceService, forwarding the current data
 * source, its settings, lookups and the change event. The two Disable flags always read false and
 * drop any assigned value. CreatePrivateVaultXmlDataSource is the only method with its own logic:
 * it builds the private vault data source from the selected data source and, in the online-drive
 * case, takes credentials either from that source or from the global options.
 */
using System;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services
{
    public class DataSourceService : IDataSourceService
    {
        public DataSourceService()
        {

        }

        /// <summary>
        /// Handlers go straight onto DataSourceManager.DataSourceChanged, so this service keeps no
        /// handler list, and removing one must pass the same delegate that was added.
        /// </summary>
        public event EventHandler DataSourceChanged
        {
            add { DataSourceManager.DataSourceChanged += value; }
            remove { DataSourceManager.DataSourceChanged -= value; }
        }

        public DataSourceSessionState CurrentSessionState
        {
            get { return DataSourceManager.CurrentSessionState; }
        }

        public BaseConnectionDataSource DataSource
        {
            get { return DataSourceManager.DataSource; }
        }

        public string DataSourceId
        {
            get { return DataSourceManager.DataSourceID; }
        }

        /// <summary>
        /// DataSourceId and DataSourceID both return DataSourceManager.DataSourceID.
        /// </summary>
        public string DataSourceID
        {
            get { return DataSourceManager.DataSourceID; }
        }

        public DataSourceSettings DataSourceSettings
        {
            get { return DataSourceManager.DataSourceSettings; }
        }

        public string DBID
        {
            get { return DataSourceManager.DBID; }
        }

        /// <summary>
        /// Always false, and the setter drops the value, so setting it through this service has no
        /// effect; DisableRefresh below behaves the same way.
        /// </summary>
        public bool DisableDataSourceChanged
        {
            get { return false; }
            set {  }
        }

        public bool DisableRefresh
        {
            get { return false; }
            set { }
        }

        public bool IsReadOnly
        {
            get { return DataSourceManager.IsReadOnly; }
        }

        public bool IsReadyOrOffline
        {
            get { return DataSourceManager.IsReadyOrOffline; }
        }

        public bool MergeCredentials
        {
            get { return DataSourceManager.MergeCredentials; }
        }

        public string ServiceName
        {
            get { return "DataSourceService"; }
        }

        public DataSourceUserSettings UserSettings
        {
            get { return DataSourceManager.UserSettings; }
        }

        public bool CanSaveDataSourcePassword(BaseConnectionDataSource dataSource)
        {
            return DataSourceManager.CanSaveDataSourcePassword(dataSource);
        }

        /// <summary>
        /// Chooses the private vault kind from the current data source, which must be non-null or
        /// the switch throws. No gives null, DaldevelOnlineDrive builds an online-drive source, and
        /// any other value falls through to an XML source keyed by PersonalDataSourceID.
        /// </summary>
        public BaseConnectionDataSource CreatePrivateVaultXmlDataSource()
        {
            switch (DataSourceManager.DataSource.PrivateVaultConnectionType)
            {
                case PrivateVaultConnectionType.No:
                    return null;
                case PrivateVaultConnectionType.DaldevelOnlineDrive:
                    PrivateVaultDaldevelOnlineDriveConnectionDataSource dataSource = new PrivateVaultDaldevelOnlineDriveConnectionDataSource();
                    // The online-drive vault takes the current data source's own ID, unlike the
                    // fallback below, which uses PersonalDataSourceID.
                    dataSource.ID = DataSourceManager.DataSource.ID;
                    dataSource.PrivateVaultMode = true;
                    dataSource.PromptForMasterKeyPassword = DataSourceManager.DataSource.PrivateVaultPromptForMasterKeyPassword;
                    dataSource.MasterKeyPassword = DataSourceManager.DataSource.PrivateVaultMasterKeyPassword;

                    // The as-cast yields null when the current source is not an RDMO source, and
                    // that null decides where the file name and credentials come from.
                    RDMOConnectionDataSource nativeRdmoDataSource = DataSourceManager.DataSource as RDMOConnectionDataSource;

                    if (nativeRdmoDataSource != null)
                    {
                        dataSource.FileName = DataSourceManager.DataSource.PrivateVaultFileName;

                        // Example: if PrivateVaultFileName is empty and the RDMO source's FileName
                        // is set, the vault uses the RDMO file. The non-RDMO branch below has no
                        // such fallback.
                        if (String.IsNullOrEmpty(dataSource.FileName))
                        {
                            dataSource.FileName = nativeRdmoDataSource.FileName;
                        }

                        // Credentials come from the RDMO source itself, so the default online
                        // credentials are switched off.
                        dataSource.UseDefaultDaldevelOnlineCredentials = false;
                        dataSource.UserName = nativeRdmoDataSource.UserName;
                        dataSource.Password = nativeRdmoDataSource.Password;
                    }
                    else
                    {
                        dataSource.FileName = DataSourceManager.DataSource.PrivateVaultFileName;
                        // Without an RDMO source, the user name and password come from the global
                        // options, and UseDefaultDaldevelOnlineCredentials keeps the value the new
                        // object starts with.
                        dataSource.UserName = OptionManager.Options.RDMOUserName;
                        dataSource.Password = OptionManager.Options.RDMOPassword;
                    }

                    return dataSource;
            }

            return new PrivateVaultXmlConnectionDataSource() { ID = DataSourceManager.DataSource.PersonalDataSourceID };
        }

        public BaseConnectionDataSource FindDataSource(Guid id)
        {
            return DataSourceManager.FindDataSource(id);
        }

        public BaseConnectionDataSource FindDataSourceByDBID(string dbid)
        {
            return DataSourceManager.FindDataSourceByDBID(dbid);
        }

        public void SaveUserSettings()
        {
            DataSourceManager.SaveUserSettings();
        }

        public void SelectDataSource()
        {
            DataSourceManager.SelectDataSource();
        }

        public void Tick()
        {
            DataSourceManager.Tick();
        }
    }
}
