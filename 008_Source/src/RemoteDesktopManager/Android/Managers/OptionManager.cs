/*
 * Loads, migrates, holds and saves the application's option settings and a separate option
 * extension, both as process-wide static state behind lazily created properties. The main option
 * file is stored encrypted and read through DeSerializeFileOption with forceDeSerialize set, while
 * default, import and standard-edition files are read as plain serialized files. LoadOptions (or
 * the lighter PreLoadOptions) must run first: it runs LoadCurrentOption, which may relocate or
 * seed the option file and falls back to the backup or a fresh Option on errors, then pushes
 * loaded values into other managers. Saving copies the current valid file to a backup before
 * overwriting it, and retries once if the written file is not valid.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Options;
using Daldevel.RemoteDesktopManager.Data;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class OptionManager
    {
        /// <summary>
        /// Element text searched for by IsDpiAwareEnabled in the decrypted option file.
        /// </summary>
        const string STRING_IsDpiAwareEnabled = "<DpiAware>true</DpiAware>";
        /// <summary>
        /// Tri-state override: None means no override; True and False force the answer either way.
        /// </summary>
        public enum IsDevelopmentComputerOverrideValue
        {
            None,
            True, 
            False
        }
       

        /// <summary>
        /// Try to find an enabled data source by checking the IsDefault property, else return null.
        /// </summary>
        /// <returns></returns>
        public static BaseConnectionDataSource GetDefaultDataSource()
        {
            // This is used to open the local datasource as the main datasource at startup
            if (Options.ReOpenLastDatasource)
            {
                // When ReOpenLastDatasource is set, every IsDefault flag is ignored;
                // SetDataSourceToDefault leaves this flag set only when no data source ID matched.
                return null;
            }

            // The first data source in list order with IsDefault wins, so if several are flagged,
            // later ones are never returned.
            foreach (BaseConnectionDataSource current in Options.DataSourceList)
            {
                if (current.IsDefault)
                {
                    return current;
                }
            }
            return null;
        }

        public static Option LoadImportOption(string fileName = "")
        {
            if (string.IsNullOrEmpty(fileName))
                return null;

            Option retOption = null;
            try
            {
                // Import files are read as plain serialized files (forceDeSerialize false), not
                // decrypted like the current option file.
                retOption = DeSerializeFileOption(fileName, false);
            }
            catch (Exception e)
            {
                // Failures are logged and shown to the user, and the method then returns null, the
                // same as for an empty file name.
                LogManager.LogSilentError(e);
                UIService.ShowErrorMessage(MsgResources.UnableToLoadOptionFile, false);
            }

            return retOption;
        }

        private static void LoadCurrentOption()
        {
            // Only set when ImportNewDataSources adds data sources; a plain load never writes the
            // file back.
            bool saveNeeded = false;

            // Validate file and move from old location, not for v2
            ValidateFilesLocalPlacementFromV1();

            // Look for options
            if (File.Exists(FileManager.CurrentOptionFileName))
            {
                // Captured as UTC before deserializing, so it records the file's state even if
                // loading falls back to the backup.
                OriginalOptionsFileNameDateTime = File.GetLastWriteTimeUtc(FileManager.CurrentOptionFileName);

                try
                {
                    // The current option file is encrypted, so it is decrypted before parsing. A
                    // malformed OptionMigrationVersion also throws from MigrateImportedOption and
                    // lands in the fallback below.
                    Options = DeSerializeFileOption(FileManager.CurrentOptionFileName, true);
                    MigrateImportedOption(Options);
                }
                catch (Exception error)
                {
                    LogManager.LogSilentError(error);
                    // Replaces Options with the migrated backup, or with a fresh Option when no
                    // valid backup exists.
                    CreateBackupAndLoadMostRecent();
                }
            }

            // Check if we need to set and import some default datasources
            if (ImportNewDataSources(Options))
            {
                saveNeeded = true;
            }

            if (saveNeeded)
            {
                // ReSharper disable once RedundantArgumentDefaultValue
                SaveOptions(false);
            }
        }

        private static void ValidateFilesLocalPlacementFromV1()
        {
            // An existing current file means no relocation or seeding is needed.
            if (File.Exists(FileManager.CurrentOptionFileName))
            {
                return;
            }

            // When the file is missing, a copy is taken from the other settings location (local
            // versus roaming) first, and the root option file is used only when that is absent.
            switch (FileManager.OptionSource)
            {
                case FileManager.OptionSourceEnum.LocalApplicationSettings:
                    if (File.Exists(FileManager.LocalRoamingOptionFileNameRaw))
                    {
                        File.Copy(FileManager.LocalRoamingOptionFileNameRaw, FileManager.CurrentOptionFileName);
                    }
                    else if (File.Exists(FileManager.RootOptionFileName))
                    {
                        File.Copy(FileManager.RootOptionFileName, FileManager.CurrentOptionFileName);
                    }
                    break;
                case FileManager.OptionSourceEnum.RoamingApplicationSettings:
                    if (File.Exists(FileManager.LocalOptionFileNameRaw))
                    {
                        File.Copy(FileManager.LocalOptionFileNameRaw, FileManager.CurrentOptionFileName);
                    }
                    else if (File.Exists(FileManager.RootOptionFileName))
                    {
                        File.Copy(FileManager.RootOptionFileName, FileManager.CurrentOptionFileName);
                    }
                    break;
            }

            // A completed standard-edition migration has already saved Options, so default seeding
            // must not overwrite it.
            if (IsStandardEditionMigrationNeeded())
            {
                return;
            }

            if (!File.Exists(FileManager.CurrentOptionFileName) && File.Exists(FileManager.DefaultConfigurationFileName))
            {
                // Seeds Options from the plain default configuration and stores its MD5 hash, then
                // writes it encrypted as the current option file.
                LoadDefaultOption();
                Options.DefaultMD5Hash = FileManager.GetFileMD5Hash(FileManager.DefaultConfigurationFileName);
                SaveOptions(false);
            }
        }

        public static void LoadDefaultOption()
        {
            if (!File.Exists(FileManager.DefaultConfigurationFileName))
            {
                return;
            }

            try
            {
                // Only InvalidOperationException is caught here; other exceptions, such as I/O
                // errors, reach the caller.
                Options = DeSerializeFileOption(FileManager.DefaultConfigurationFileName, false);
            }
            catch (InvalidOperationException ex)
            {
                LogManager.LogSilentError(ex);
            }
        }

        public static void LoadStandardOptions()
        {
            if (!File.Exists(StandardEditionOptionFileName))
            {
                return;
            }

            try
            {
                // The standard-edition file is read unencrypted; any failure is only logged, and
                // Options keeps its previous value.
                Options = DeSerializeFileOption(StandardEditionOptionFileName, false);
                Options.DefaultMD5Hash = FileManager.GetFileMD5Hash(FileManager.CurrentOptionFileName);
            }
            catch (Exception e)
            {
                LogManager.LogSilentError(e);
            }
        }

        public static void LoadOptions()
        {
            // Option extension loading comes second, after Options is settled, because it reads
            // Options-independent data but must exist before OverrideManager is fed.
            LoadCurrentOption();
            LoadOptionExtension();

            LocalizationManager.CurrentLanguage = Options.CurrentLanguage;

            // Two-factor and protocol settings are taken from the first data source only; with an
            // empty array these managers keep their current values.
            if (Options.DataSources.Length > 0)
            {
                TwoFactorAuthenticationManager.IsYubikeyEnabled = Options.DataSources[0].Yubikey;
                TwoFactorAuthenticationManager.IsGoogleAuthenticatorEnabled = Options.DataSources[0].GoogleAuthenticator;
                TwoFactorAuthenticationManager.IsDuoEnabled = Options.DataSources[0].Duo;
                ProtocolManager.VersionStamp = Options.DataSources[0].VersionStamp;
                ProtocolManager.Yubikey = Options.DataSources[0].Yubikey;
                ProtocolManager.GoogleAuthenticator = Options.DataSources[0].GoogleAuthenticator;
            }

            try
            {
                // Only NoProxy and CustomProxy replace the process-wide default web proxy; any
                // other setting type leaves it unchanged. Errors are logged at debug level only.
                switch (Options.DefaultProxy.ProxySettingType)
                {
                    case ProxySettingType.NoProxy:
                        System.Net.WebRequest.DefaultWebProxy = ProxyManager.GetDefaultWebProxy();
                        break;
                    case ProxySettingType.CustomProxy:
                        System.Net.WebRequest.DefaultWebProxy = ProxyManager.GetCustomWebProxy();
                        break;
                }
            }
            catch (Exception e)
            {
                LogManager.LogDebug(e);
            }

            // The forced flag overrides whatever the user last saved for the session pane.
            if (Options.ForceShowSessionListAtStartup)
            {
                Options.ShowSessionSectionPane = true;
            }

            Connection.ConnectionConstructorType = Options.ConnectionConstructorType;
            SerializationManager.UseConnectionLoaderManager = Options.UseConnectionLoaderManager;
        }

        /// <summary>
        /// Reads only the main option file and language, skipping the option extension, proxy and
        /// two-factor setup that LoadOptions performs.
        /// </summary>
        public static void PreLoadOptions()
        {
            // Look for options
            LoadCurrentOption();

            LocalizationManager.CurrentLanguage = Options.CurrentLanguage;
            RegistrationManager.Initialize();
        }

        public static void SaveAllOptions()
        {
            // The main options are saved encrypted and under the lock, and the extension
            // unencrypted and silently.
            SaveOptions();
            SaveOptionExtension();
        }

        /// <summary>
        /// Events that is raised when the option is initialized in the load process
        /// </summary>
        public static event EventHandler OnInitializeOptions;

        public static void SetDataSourceToDefault(Guid datasourceID)
        {
            // Starts as true and becomes false only if some ID matches, so an unknown ID clears
            // every default and turns on reopening the last data source. Duplicate IDs would all
            // be marked default.
            Options.ReOpenLastDatasource = true;
            foreach (BaseConnectionDataSource current in Options.DataSourceList)
            {
                if (current.ID == datasourceID)
                {
                    current.IsDefault = true;
                    Options.ReOpenLastDatasource = false;
                }
                else
                {
                    current.IsDefault = false;
                }
            }
        }

        /// <summary>
        /// Object to lock when saving option
        /// </summary>
        private static readonly object SaveFileLocker = new object();

        /// <summary>
        /// Only this method takes SaveFileLocker; SaveOptionExtension writes its file without it.
        /// </summary>
        public static void SaveOptions(bool forceSave = false)
        {
            // Lock to prevent concurrency when saving option.
            lock (SaveFileLocker)
            {
                // Not silent, so a failed retry shows ErrorInSave; encrypted, so it matches the
                // decryption used by LoadCurrentOption and CreateBackupAndLoadMostRecent.
                SaveOptionFile(FileManager.CurrentOptionFileName, FileManager.BackupOptionFileName, Options,
                    false, true);
            }
        }

        public static void SaveOptionExtension()
        {
            if (Options.CollapseOnClose)
            {
                // With CollapseOnClose, no opened-node state is saved, so the tree starts from
                // nothing next time.
                OptionExtension.OpenedNodeListByDataSource.Clear();
            }
            // Silent, so a failed save of the extension is only logged and never shown.
            SaveOptionFile(FileManager.CurrentOptionExtensionFileName, FileManager.BackupOptionExtensionFileName, OptionExtension,
                true);
        }

        #region Privates Options Method

        static void MigrateImportedOption(Option importOption)
        {
            if (importOption == null)
            {
                return;
            }

            // Check if imported option is already migrated
            if (!string.IsNullOrEmpty(importOption.OptionMigrationVersion))
            {
                // Skips options already stamped with this or a newer application version; for
                // example a stamp of 3.1 against version 3.0 returns here. An empty stamp always
                // migrates.
                if (new Version(importOption.OptionMigrationVersion) >= new Version(ApplicationManager.Version))
                {
                    return;
                }
            }

            if (ApplicationManager.IsVault)
            {
                importOption.LoadCredentialsInSessions = true;
                importOption.LoadSessionToolInSessions = true;
                importOption.LoadSubConnectionInTreeView = false;
            }

            foreach (Connection connection in importOption.Templates)
            {
                connection.SharedTemplate = false;
                connection.LocalTemplate = true;
            }

            // Migrate all external datasources
            DataSourceManager.MigrateDataSources(importOption.DataSourceList);

            // These registration checks act on the live Options property rather than on
            // importOption.
            if (Options.RegistrationName == Resources.DefaultRegistrationName &&
                RegistrationManager.IsDefaultCredentialsSet)
            {
                Options.RegistrationName = string.Empty;
            }

            if (!string.IsNullOrEmpty(Options.RegistrationSerial))
            {
                if (License.IsInvalid(Options.RegistrationSerial))
                {
                    Options.RegistrationSerial = string.Empty;
                }
            }

            importOption.IncludeOnlyFavoriteOnlyInFilter = false;

            // Values above 120 are reset to 1; for example 300 becomes 1, while 120 is kept.
            if (importOption.BatchOpenWaitInterval > 120)
            {
                importOption.BatchOpenWaitInterval = 1;
            }

            // Move global datasource setting to datasources
            importOption.DataSourceList.ForEach(t => t.Migrate());

            // Stamping the version last makes the next load skip the whole migration.
            importOption.OptionMigrationVersion = ApplicationManager.Version;
        }

        public static void ExecuteLocalDatabaseMigration(Option importedOptions, string sourceFileName)
        {
            // One try wraps the loop, so an exception in one data source's migration stops the
            // remaining ones and is only logged.
            try
            {
                foreach (BaseConnectionDataSource current in importedOptions.DataSourceList)
                {
                    BaseConnectionDataSource.EditionMigrationFileInformation fileInfo = current.GetMigrationInformation();
                    if (fileInfo != null)
                    {
                        fileInfo.Migrate();
                    }
                }
            }
            catch (Exception ex2)
            {
                LogManager.LogSilentError(ex2);
            }
        }

        #endregion


        #region Read/Write methods

        static void LoadStandardOptionExtension()
        {
            // Walks backwards so removing an item does not shift the ones still to visit; for [A
            // enterprise, B], B is migrated at index 1, then A is removed at index 0.
            for (int i = Options.DataSourceList.Count - 1; i >= 0; i--)
            {
                BaseConnectionDataSource t = Options.DataSourceList[i];
                if (t.IsEnterpriseDataSource)
                {
                    Options.DataSourceList.Remove(t);
                }
                else
                {
                    t.MigrateStandardEdition();
                }
            }
        }

        private static void LoadOptionExtension()
        {
            // Look for option extensions
            if (File.Exists(FileManager.CurrentOptionExtensionFileName))
            {
                try
                {
                    // The extension file is not encrypted, so it goes straight through
                    // SerializationManager.
                    OptionExtension =
                        (OptionExtension)SerializationManager.LoadObjectFromFile(FileManager.CurrentOptionExtensionFileName,
                            typeof(OptionExtension));
                }
                catch (Exception ex2)
                {
                    LogManager.LogSilentError(ex2);
                    CreateBackupOptionExtensionAndLoadMostRecent();
                }
            }

            // Runs even without an extension file; the lazy getter then supplies an empty
            // OptionExtension.
            OverrideManager.LocalOverrideString = OptionExtension.ConnectionLocalOverrides;
        }

        private static void CreateBackupAndLoadMostRecent()
        {
            try
            {
                // The backup was written by SaveOptionFile with encryption, so it is decrypted
                // like the current file and migrated the same way.
                if (FileUtils.FileIsValid(FileManager.BackupOptionFileName))
                {
                    Options = DeSerializeFileOption(FileManager.BackupOptionFileName, true);
                    MigrateImportedOption(Options);
                }
                else
                {
                    Options = new Option();
                    LogManager.LogSilentError("Backup option does not exists");
                }
            }
            catch (Exception error)
            {
                LogManager.LogSilentError(error);
                // Any error from the backup path ends in default options rather than an exception,
                // so loading always yields an Option.
                Options = new Option();
            }
        }

        private static void CreateBackupOptionExtensionAndLoadMostRecent()
        {
            try
            {
                if (FileUtils.FileIsValid(FileManager.BackupOptionExtensionFileName))
                {
                    OptionExtension =
                        (OptionExtension)SerializationManager.LoadObjectFromFile(FileManager.BackupOptionExtensionFileName,
                            typeof(OptionExtension));
                }
                else
                {
                    // No valid backup yields an empty extension rather than null.
                    OptionExtension = new OptionExtension();
                }
            }
            catch (Exception error)
            {
                LogManager.LogSilentError(error);
                OptionExtension = new OptionExtension();
            }
        }

        private static bool ImportNewDataSources(Option sourceOption)
        {
            // As part of the migration assure that the option contain some core items
            ApplicationToolManager.AddDefaultApplicationTools();

            if (sourceOption.DataSourceList.Count == 0)
            {
                // Add Datasource Editor only if none is available
                var delegateCopy = OnInitializeOptions;
                if (delegateCopy != null)
                {
                    // Handlers receive the Option as sender and are responsible for adding data
                    // sources; true is returned even if they add none, so the caller still saves.
                    delegateCopy(sourceOption, EventArgs.Empty);
                }
                else
                {
                    sourceOption.DataSourceList.Add(new XmlConnectionDataSource()
                        {
                            FileName = Path.Combine(FileManager.DataSourceDefaultDirectory, Resources.DataSourceFileName),
                            Name = UIResources.gbLocalDataSource
                        });
                }
                // Reports that Options changed so LoadCurrentOption writes it back.
                return true;
            }

            return false;
        }

        public static bool AllowMultiInstance
        {
            get
            {
                // Reads the raw file and searches the decrypted text for the attribute, so it
                // works before Options is loaded; a null decryption result is treated as empty
                // text and gives false.
                return File.Exists(FileManager.CurrentOptionFileName) &&
                       (EncryptionManager.DecryptBasic(FileUtils.ReadAllText(FileManager.CurrentOptionFileName), GetOptionEncryptionKey()) ?? string.Empty).IndexOf("AllowMultiInstance=\"true\"") > 0;
            }
        }

        public static IsDevelopmentComputerOverrideValue IsDevelopmentComputerOverride
        {
            // Computed once and cached in isDevelopmentComputerOverride;
            // GetIsDevelopmentComputerOverride always returns None.
            get { return (IsDevelopmentComputerOverrideValue)(isDevelopmentComputerOverride ?? (isDevelopmentComputerOverride = GetIsDevelopmentComputerOverride())); }
        }

        public static bool IsDpiAwareEnabled
        {
            get
            {
                // Same text search as AllowMultiInstance, but for the DpiAware element in
                // STRING_IsDpiAwareEnabled.
                return File.Exists(FileManager.CurrentOptionFileName) &&
                       (EncryptionManager.DecryptBasic(File.ReadAllText(FileManager.CurrentOptionFileName), GetOptionEncryptionKey()) ?? string.Empty).IndexOf(STRING_IsDpiAwareEnabled) > 0;
            }
        }

        private static IsDevelopmentComputerOverrideValue GetIsDevelopmentComputerOverride()
        {
            return IsDevelopmentComputerOverrideValue.None;
        }

        public static OptionExtension OptionExtension
        {
            get
            {
                // Never returns null; until a load or assignment, callers get a fresh empty
                // extension that is then kept.
                if (optionExtension == null)
                {
                    optionExtension = new OptionExtension();
                }
                return optionExtension;
            }
            private set
            {
                optionExtension = value;
            }
        }

        public static Option Options
        {
            get
            {
                // Lazy creation means code that reads Options before any load silently works on
                // default settings.
                if (options == null)
                {
                    options = new Option();
                }
                return options;
            }
            private set
            {
                options = value;
            }
        }

        public static DateTime OriginalOptionsFileNameDateTime { get; set; }

        private static string StandardEditionOptionFileName
        {
            get
            {
                // Strips " Free " (including its spaces) and swaps the extension; for example
                // "Alpha Free Beta.exe" becomes "AlphaBeta.xml" under the local application
                // subdirectory.
                var path = FileUtils.Combine(FileManager.LocalApplicationSubDirectory, ApplicationManager.Descriptor.ExecutableName).Replace(" Free ", string.Empty).Replace(".exe", ".xml");
                return FileUtils.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), path);
            }
        }

        public static void ApplyImportedOptions(Option importedOptions)
        {
            if (importedOptions == null)
            {
                return;
            }

            // Writes the backing field directly, then persists the imported options encrypted
            // through SaveOptions.
            options = importedOptions;

            SaveOptions();
        }

        public static void BackupCurrentOptionFileName()
        {
            // Overwrites any earlier .bak file; File.Copy throws if the current option file does
            // not exist.
            File.Copy(FileManager.CurrentOptionFileName, FileManager.CurrentOptionFileName + ".bak", true);
        }

        #endregion

        #region Privates Methods 

        /// <summary>
        /// Despite its name, this method also performs the migration when every condition holds,
        /// and its true result tells the caller to skip default seeding.
        /// </summary>
        private static bool IsStandardEditionMigrationNeeded()
        {
            if (!RegistrationManager.IsFreeEdition)
            {
                return false;
            }

            // Applies only when the current option file lives under the local application
            // directory.
            if (!FileManager.CurrentOptionFileName.Contains(FileManager.LocalApplicationDirectory))
            {
                return false;
            }

            if (!File.Exists(StandardEditionOptionFileName))
            {
                return false;
            }

            LoadStandardOptions();
            // The standard options are loaded first, then enterprise data sources are removed from
            // them before they are saved encrypted.
            LoadStandardOptionExtension();

            SaveOptions();
            return true;
        }

        private static void SaveOptionFile(string realFileName, string backFileName, object optionObject, bool silent, bool encrypt = false )
        {
            // A null object writes nothing and leaves the existing file and backup untouched.
            if (optionObject == null)
            {
                return;
            }

            string encryptStr = String.Empty;

            try
            {
                // Create a backup file if the actual is correct
                if (FileUtils.FileIsValid(realFileName))
                {
                    try
                    {
                        File.Copy(realFileName, backFileName, true);
                    }
                    catch (Exception ex)
                    {
                        LogManager.LogDebug(ex);
                    }
                }

                if (encrypt)
                {
                    // Serializes to a string first so the whole content can be encrypted before it
                    // is written.
                    encryptStr = EncryptionManager.EncryptBasic(SerializationManager.SaveObjectToString(optionObject), GetOptionEncryptionKey());
                    FileUtils.SaveStringToFile(realFileName, encryptStr);
                    return;
                }
                else
                {
                    SerializationManager.SaveObjectToFile(realFileName, optionObject);
                }
            }
            catch (UnauthorizedAccessException ex)
            {
                LogManager.LogDebug(ex);
            }
            catch (IOException ex)
            {
                LogManager.LogSilentError(ex);
            }

            // File not valid we try again
            if (!FileUtils.FileIsValid(realFileName))
            {
                bool saveFailed = false;

                try
                {
                    if (encrypt)
                    {
                        FileUtils.SaveStringToFile(realFileName, encryptStr);
                    }
                    else
                    {
                        SerializationManager.SaveObjectToFile(realFileName, optionObject);
                    }
                }
                catch (UnauthorizedAccessException ex)
                {
                    LogManager.LogDebug(ex);
                    saveFailed = true;
                }
                catch (IOException ex)
                {
                    LogManager.LogDebug(ex);
                    saveFailed = true;
                }

                // The message appears only when the retry itself throws; a retry that runs but
                // still leaves an invalid file shows nothing.
                if (saveFailed)
                {
                    if (!silent)
                    {
                        UIService.ShowValidationMessage(MsgResources.ErrorInSave);
                    }
                }
            }
        }

        private static string GetOptionEncryptionKey()
        {
            // The same key must serve SaveOptionFile's encryption and every decryption in this
            // class, or encrypted option files written earlier will not decrypt.
            return "OPTION_ENCRYPTION_KEY_PLACEHOLDER";
        }

        private static Option DeSerializeFileOption(string filename, bool forceDeSerialize = false)
        {
            // True means the file holds encrypted text that is decrypted and then parsed; false
            // reads a plain serialized file.
            if (forceDeSerialize)
            {
                return
                    SerializationManager.LoadObjectFromString<Option>(
                        EncryptionManager.DecryptBasic(File.ReadAllText(filename), GetOptionEncryptionKey()), false);
            }

            return
                (Option)
                    SerializationManager.LoadObjectFromFile(filename,
                        typeof(Option));
        }

        #endregion


        /// <summary>
        /// Null until IsDevelopmentComputerOverride is first read.
        /// </summary>
        private static IsDevelopmentComputerOverrideValue? isDevelopmentComputerOverride = null;
        /// <summary>
        /// The backing fields stay null until first access or a load assigns them; the property
        /// getters create empty instances on demand.
        /// </summary>
        private static OptionExtension optionExtension = null;
        private static Option options = null;
    }
}
