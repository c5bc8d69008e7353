/*
 * Keeps a data source's connections in one file and rewrites the whole file on every change. Reads
 * go through GetConnections and LoadData, which either imports a Royal TS file (.rtsz, .rtsx,
 * .rtsf) or parses XML and records the file's size and write time for HasSessionChanged. Saves and
 * deletes load the current list, remove the old copy of the connection, optionally append the new
 * one, and write the full list through SaveData. Between BeginBatch and EndBatch these edits go to
 * an in-memory list that is written once when the batch ends. FullFileName resolves the stored
 * FileName to a disk path, and a nested class copies the file beside the options file during
 * edition migration.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Core.Graphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Importers;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using static Daldevel.RemoteDesktopManager.Kernel;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using System.Xml;
using System.Xml.Xsl;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    [Serializable]
    public class XmlConnectionDataSource : BaseXmlConnectionDataSource
    {
        public static string path; // for powershell usage to avoid changing file also the properties path is modified for the map drive (powershell) to avoid saving to file

        /// <summary>
        /// Working copy of the connections during a batch; filled by BeginBatch, edited in place by
        /// saves and deletes, and written by EndBatch.
        /// </summary>
        private List<Connection> batchConnections = new List<Connection>();

        /// <summary>
        /// Set only by LoadDataXml and compared by HasSessionChanged to detect outside edits to the
        /// file.
        /// </summary>
        private DateTime cacheFileLastWriteTime;
        /// <summary>
        /// Zero until an XML file has been loaded, which HasSessionChanged treats as "changed".
        /// </summary>
        private long cacheFileSize;
        private string fullFileName;
        [NonSerialized]
        private string fullFileNameSource;

        public XmlConnectionDataSource()
        {

        }

        public override bool AllowCustomImageDefaultValue => false;
        /// <summary>
        /// Without a master key, locking is allowed only when an unlock string is set; with a
        /// master key it is always allowed.
        /// </summary>
        public override bool AllowLock => StringUtils.IsNullOrEmpty(MasterKey) ? !StringUtils.IsNullOrEmpty(UnlockString) : true;
        public bool AutoRefresh { get; set; }
        public override IImage DashboardImageLarge => Image.ImageNamed(Properties.Resources.DashboardXmlLarge);
        public override DataSourceType DataSourceType => DataSourceType.File;
        public override DataSourceUsage DataSourceUsage => DataSourceUsage.Database;
        [XmlIgnore]
        public override bool DefaultSettingsRequired => (string.IsNullOrWhiteSpace(FileName));
        public string FileName { get; set; }
        public string FullFileName
        {
            get
            {
                // Recompute only when nothing is cached yet or FileName was changed since the last
                // computation.
                if (string.IsNullOrEmpty(fullFileName) || fullFileNameSource != FileName)
                {
                    fullFileNameSource = FileName;
                    // Paths on the PowerShell drive, paths with environment variables and UNC
                    // paths are expanded by FileManager instead of being placed under the data
                    // sources directory.
                    if (FileName.Contains(PowerShellManager.CurrentDriveChar.ToString() + ":") || FileName.Contains("%") || FileName.StartsWith(@"\\"))
                        fullFileName = Managers.FileManager.GetFullPath(FileName);

                    else
                    {
                        // Path.Combine returns its second argument unchanged when that argument is
                        // rooted, so "C:\data\a.xml" stays as is while "a.xml" lands in the data
                        // sources directory.
                        fullFileName = Path.Combine(Managers.FileManager.GetDataSourcesDirectory(), FileName);
                    }
                }

                return fullFileName;
            }
        }
        public override IImage ImageLarge => Image.ImageNamed(Properties.Resources.DataSourceXMLLarge);
        public override IImage ImageSmall => Image.ImageNamed(Properties.Resources.DataSourceXMLSmall);
        public override bool IsUpgradeRequired => false;
        public override OfflineMode OfflineMode => OfflineMode.None;

        public override bool SupportBackup => true;
        public override bool SupportMasterKey => true;
        public override bool SupportOfflineMode => false;
        public override string TypeName => "XML";

        #region BatchOperation

        protected List<Connection> BatchConnections
        {
            get { return batchConnections; }
            set { batchConnections = value; }
        }

        #endregion

        #region Methods

        public override void Assign(BaseConnectionDataSource dataSource)
        {
            base.Assign(dataSource);

            var newSource = dataSource as XmlConnectionDataSource;

            if (newSource == null) return;

            newSource.FileName = FileName;
            newSource.AutoRefresh = AutoRefresh;
        }

        /// <summary>
        /// The snapshot is taken only when no batch is open yet, so a nested BeginBatch keeps the
        /// list already being edited.
        /// </summary>
        public override void BeginBatch()
        {
            if (IsInBatch == false)
            {
                var connections = GetConnections();

                BatchConnections.Clear();
                BatchConnections.AddRange(connections);
            }

            base.BeginBatch();
        }

        /// <summary>
        /// Outside a batch the list is read fresh from disk and the whole file is rewritten; inside
        /// a batch the in-memory list is changed and SaveData returns true without writing.
        /// </summary>
        public override bool DeleteConnection(Connection connection)
        {
            List<Connection> connections;

            connections = IsInBatch ?
                BatchConnections : new List<Connection>();

            if (connections.Equals(BatchConnections) == false)
            {
                var data = GetConnections();
                if (!ArrayUtils.IsNullOrEmpty(data))
                {
                    connections.AddRange(data);
                }
            }

            DoRemove(connections, connection);

            return SaveData(connections);
        }

        /// <summary>
        /// Once the outermost batch has ended, SaveData no longer skips the write, so the
        /// accumulated list goes to disk in one pass.
        /// </summary>
        public override void EndBatch()
        {
            base.EndBatch();

            if (IsInBatch == false)
            {                
                SaveData(BatchConnections);
            }
        }

        public override Connection[] GetConnections()
        {
            using (DebugStopwatchManager.Create("Xml or Hive Load", true))
            {
                // A missing file reads as an empty source rather than an error.
                if (!File.Exists(FullFileName))
                    return new Connection[] { };

                return LoadData();
            }
        }

        public override string GetDataSourceFileName()
        {
            return FullFileName;
        }

        public override DataSourceSettings GetDataSourceSettings()
        {
            var dataSourceSettings = base.GetDataSourceSettings();

            // The extension is lowercased, so ".RTSZ" is treated like ".rtsz"; Royal TS files get
            // no local-specific settings or local favorites.
            var extension = Path.GetExtension(FullFileName.ToLower());
            var allowLocalSpecificSetting = extension != ".rtsz" && extension != ".rtsx" && extension != ".rtsf";

            dataSourceSettings.AllowLocalSpecificSettings = allowLocalSpecificSetting;
            dataSourceSettings.DisableLocalFavorites = !allowLocalSpecificSetting;
            return dataSourceSettings;
        }

        public override EditionMigrationFileInformation GetMigrationInformation()
        {
            return new XmlEditionMigrationFileInformation(this);
        }

        /// <summary>
        /// Reports a change when the file is gone, when no XML load has filled the cache, or when
        /// size or last write time differ from the values seen at load. The cache is not refreshed
        /// by SaveData, so this source's own writes also read as a change until the next load.
        /// </summary>
        public override bool HasSessionChanged()
        {
            if (!File.Exists(FullFileName)) return true;

            if (cacheFileSize == 0) return true;

            var fi = FileUtils.GetFileSize(FullFileName);

            var destFileLastChange = File.GetLastWriteTime(FullFileName);

            return fi != cacheFileSize || destFileLastChange != cacheFileLastWriteTime;
        }

        public override bool Initialize()
        {
            var shouldCreateFile = base.Initialize();

            // An existing file is used as is; otherwise an empty file is created with an empty
            // master key and no password prompt.
            if (File.Exists(FullFileName)) return true;

            if (PowerShellManager.IsPowerShell)
            {
                PromptForMasterKeyPassword = false; //in automation session must have the correct password and not prompt for it
                MasterKey = StringUtils.EmptySecureString;

                var value = SaveData(new List<Connection>());

                return true;
            }


            PromptForMasterKeyPassword = false;
            MasterKey = StringUtils.EmptySecureString;

            // SaveData skips the write for an empty list while Loaded is false, so in that state
            // no file is created yet the result is still true.
            return SaveData(new List<Connection>());
        }

        public override bool MigrateStandardEdition()
        {
            // Both paths expand environment variables; the new location keeps the old file name
            // inside the local application directory.
            var oldRdpFilePath = Path.GetFullPath(Managers.VariableManager.ExpandEnvironmentVariables(FileName));
            var newRdpFilePath = Path.GetFullPath(Managers.VariableManager.ExpandEnvironmentVariables(FileUtils.Combine(Managers.FileManager.LocalApplicationDirectory, Path.GetFileName(oldRdpFilePath))));


            if (!CanMigrateStandardFile(oldRdpFilePath, newRdpFilePath))
                return false;

            try
            {
                // File.Copy without overwrite throws if the target exists; the error is logged
                // silently and FileName keeps its old value.
                File.Copy(oldRdpFilePath, newRdpFilePath);

                FileName = newRdpFilePath;
                return true;
            }
            catch (Exception ex)
            {
                LogManager.LogSilentError(ex);
                return false;
             }
        }

        /// <summary>
        /// Restore connections
        /// </summary>
        /// <remarks>Use to restore connections from a backup file.</remarks>
        public override bool? RestoreConnections(Connection[] connections)
        {
            var connectionList = new List<Connection>(connections);

            return SaveData(connectionList);
        }

        /// <summary>
        /// Returns true when an existing copy was replaced, false when the connection was new, and
        /// null when the write failed.
        /// </summary>
        public override bool? SaveConnection(Connection connection)
        {
            using (var spw = DebugStopwatchManager.Create("Xml or Hive Save", true))
            {
                try
                {
                    return XmlConnectionDataSource_SaveConnection(connection);

                }
                catch (IOException)
                {

                    // When the file is held by another process the user may retry once; an
                    // IOException from that retry, or a "No" answer, reaches the caller.
                    if (UIService.ShowYesNoQuestionMessage(MsgResources.UnableToSaveLockedByAnotherProcess) == DialogResult.Yes)
                    {
                        return XmlConnectionDataSource_SaveConnection(connection);
                    }
                    else
                    {
                        throw;
                    }
                }
            }
        }

        #endregion

        #region Virtual Methods

        public override void SetDefaultSettings()
        {
            base.SetDefaultSettings();
            FileName = Path.Combine(FileManager.DataSourceDefaultDirectory, "My Datasource.xml");
        }


        public override void Migrate()
        {
            base.Migrate();

            if (OfflineMode != OfflineMode.None)
            {
                OfflineMode = OfflineMode.None;
            }
        }

        #region Non Public Members

        protected virtual Connection[] LoadData()
        {
            var extension = Path.GetExtension(FullFileName);

            // Royal TS documents are imported instead of parsed as this source's XML.
            if (extension == ".rtsz" || extension == ".rtsx" || extension == ".rtsf")
            {
                return ImportFromRoyalTS();
            }

            var xml = FileUtils.ReadAllText(FullFileName);

            return LoadDataXml(xml);
        }

        protected virtual bool SaveData(List<Connection> list)
        {
            // Inside a batch the caller's list is BatchConnections itself, so only the write is
            // deferred to EndBatch.
            if (IsInBatch)
                return true;

            if (list.Count == 0)
            {
                // An empty list from a source that has not been loaded is not written, which keeps
                // an existing file from being emptied.
                if (!Loaded)
                {
                    return true;
                }
            }

            var directoryName = Path.GetDirectoryName(FullFileName);
            // Path.GetDirectoryName gives null or empty for a root path or a bare name, and then
            // nothing can be written.
            if (string.IsNullOrEmpty(directoryName))
            {
                UIService.ShowErrorMessage(MsgResources.UnableToSaveTheFileDirectoryDoesNotExistCrLfCrLf + directoryName);
                return false;
            }

            // An empty serialization result aborts the save before the directory is created or the
            // file touched.
            var xml = WriteXml(list.ToArray());

            if (string.IsNullOrEmpty(xml))
                return false;

            if (!Directory.Exists(directoryName))
            {
                Directory.CreateDirectory(directoryName);
            }

            // The file is overwritten in full with the serialized list.
            File.WriteAllText(FullFileName, xml);

            return true;
        }

        private bool? XmlConnectionDataSource_SaveConnection(Connection connection)
        {
            List<Connection> list;

            // In a batch this edits BatchConnections directly; otherwise it starts from the
            // connections currently on disk.
            list = IsInBatch ?
                BatchConnections : new List<Connection>();

            if (list.Equals(BatchConnections) == false)
            {
                var data = GetConnections();
                if (!ArrayUtils.IsNullOrEmpty(data))
                {
                    list.AddRange(data);
                }
            }

            // The connection's earlier copy is taken out before the new one is appended, so each
            // connection ends up in the list once; a null connection only removes.
            var removed = DoRemove(list, connection);

            if (connection != null)
                list.Add(connection);

            var saved = SaveData(list);

            if (!removed && saved)
                return false;

            if (removed && saved)
                return true;

            return null;

        }

        /// <summary>
        /// Records size and write time right after reading, giving HasSessionChanged the baseline
        /// for this load.
        /// </summary>
        private Connection[] LoadDataXml(string xml)
        {
            var connections = ReadXml(xml);

            cacheFileSize = FileUtils.GetFileSize(FullFileName);
            cacheFileLastWriteTime = File.GetLastWriteTime(FullFileName);

            return connections;
        }

        #endregion

        #region RoyalTS

        private Connection[] ImportFromRoyalTS()
        {
            // The source is flagged read-only before importing, and the cache fields are left
            // unset, so HasSessionChanged keeps reporting a change unless an earlier XML load
            // filled them.
            IsReadOnly = true;

            var extension = Path.GetExtension(FullFileName);

            if (extension == ".rtsz")
                return RoyalTSImporter.Import(FullFileName);

            if (extension == ".rtsx")
                return RoyalTSV2Importer.Import(FullFileName);

            if (extension == ".rtsf")
                return RoyalTSV3Importer.Import(FullFileName);


            // Reached only for an extension other than the three checked above.
            return new Connection[] { };
        }

        #endregion

        #endregion

        #region Inner Class

        public class XmlEditionMigrationFileInformation : BaseConnectionDataSource.EditionMigrationFileInformation
        {
            /// <summary>
            /// Destination is the folder of the current options file plus the data source's file
            /// name; if either part is empty both Source and Destination stay unset and Migrate
            /// does nothing.
            /// </summary>
            public XmlEditionMigrationFileInformation(BaseConnectionDataSource dataSource) : base(dataSource)
            {
                var ds = Datasource as XmlConnectionDataSource;
                if (ds == null)
                    return;

                var pathDir = Path.GetDirectoryName(FileManager.CurrentOptionFileName);
                var fileName = Path.GetFileName(ds.FileName);

                if (string.IsNullOrEmpty(pathDir) || string.IsNullOrEmpty(fileName)) return;

                Destination = Path.Combine(pathDir, fileName);
                Source = ds.FileName;
            }

            public override void Migrate()
            {
                base.Migrate();

                if (Datasource == null || string.IsNullOrEmpty(Source) || string.IsNullOrEmpty(Destination))
                    return;

                if (Source == Destination)
                    return;
                var overwrite = false;
                // On a conflict the user picks overwrite or skip; only an OK answer allows
                // replacing the existing file.
                if (IsConflicted)
                {
                    var msg = string.Format(MsgResources.TheFileXAlreadyExistsInTheDestinationFolderWhatWillYouDoWithIt, Path.GetFileName(Source));
                    if (UIService.ShowYesNoCancelMessage(null, msg, MsgResources.OverwriteTheFile, MsgResources.SkipTheFile) == DialogResult.OK)
                    {
                        overwrite = true;
                    }
                }

                if (!IsConflicted || overwrite)
                {
                    // After a successful copy the data source is repointed to the new location; a
                    // skipped file leaves FileName unchanged.
                    File.Copy(Source, Destination, overwrite);

                    var ds = Datasource as XmlConnectionDataSource;
                    if (ds == null)
                        return;

                    ds.FileName = Destination;

                }

            }
        }

        #endregion
    }
}
