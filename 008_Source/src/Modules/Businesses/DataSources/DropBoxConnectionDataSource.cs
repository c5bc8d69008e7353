/*
 * Keeps a connection list in a single file stored in a Dropbox folder, with a local copy in the
 * data source directory as a cache and offline source. Reads fetch the file's server modified time
 * and download the file only when that time is newer than the one last seen, then always parse the
 * local copy. Writes rebuild the full list, write it locally and upload it with overwrite; if the
 * upload or write fails, the list is kept in a buffer that each Tick tries to save again. Batches
 * collect changes in BatchConnections and save them when the outermost batch ends. Every Dropbox
 * call first checks the access token, prompting for a new one and saving the options when it is
 * rejected.
 */
using Core;
using Core.Graphics;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Importers;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Dropbox.Api;
using Dropbox.Api.Files;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    [Serializable]
    public class DropBoxConnectionDataSource : BaseXmlConnectionDataSource
    {
        #region Fields

        /// <summary>
        /// Guards the download-to-cache step in GetConnections so the cached file and
        /// lastServerModifiedDate are updated together.
        /// </summary>
        private object fileWriteLock = new object();

        /// <summary>
        /// Connections from a failed save, waiting to be saved again by SaveConnectionBuffer; null
        /// means nothing is pending.
        /// </summary>
        private Connection[] buffer = null;
        private string directory = null;
        /// <summary>
        /// Server time of the file last downloaded; null until the first download, which forces
        /// GetConnections to fetch the file.
        /// </summary>
        private DateTime? lastServerModifiedDate = null;

        #endregion

        #region Constructor


        public DropBoxConnectionDataSource()
        {
            BatchConnections = new List<Connection>();
            UserToken = string.Empty;
            UserSecret = string.Empty;
            AutoRefreshInterval = 300;
            UseCurrentDropBoxSession = true;
            ManualAuthentication = false;
            UseExpect100Continue = false;
            ForceSsl3 = false;
        }

        #endregion

        #region Overrides
        /// <summary>
        /// Compares the remote file's server time with the last one downloaded. Offline mode never
        /// refreshes, while any error (network, metadata, token) answers true so a refresh is still
        /// tried.
        /// </summary>
        public override bool NeedsAutoRefresh
        {
            get
            {
                try
                {
                    if (IsOffline)
                    {
                        return false;
                    }
                    var client = DropBoxManager.GetDropBoxClient(UserToken);
                    
                    var file = FileUtils.Combine(Directory, FileName);
                    var current = GetServerModifiedDate(client, file);

                    return IsExternallyUpdated(current);
                    
                }
                catch (Exception e)
                {
                    LogManager.LogSilentError(e);
                    return true;
                }
            }
        }

        public override DataSourceSettings GetDataSourceSettings()
        {
            if (!PingManager.IsNetworkAvailable)
            {
                throw new Exception("Network not available.");
            }

            return base.GetDataSourceSettings();
        }

        public override bool AllowLock
        {
            get
            {
                // Locking is allowed when a master key is set, or, without one, when an unlock
                // string exists.
                if (StringUtils.IsNullOrEmpty(MasterKey))
                {
                    return !StringUtils.IsNullOrEmpty(UnlockString);
                }
                return true;
            }
        }

        [DefaultValue(false)]
        public bool AllowRetry { get; set; }


        public override IImage DashboardImageLarge => Image.ImageNamed(Resources.DashboardDropBoxLarge);


        public override DataSourceType DataSourceType => DataSourceType.DropBox;


        public override DataSourceUsage DataSourceUsage => DataSourceUsage.FilePerDataSourceWithMerge;


        /// <summary>
        /// Always gives a rooted Dropbox path: null or empty becomes "/", and "Work" becomes
        /// "/Work"; a value that already starts with "/" is returned unchanged.
        /// </summary>
        public string Directory
        {
            get
            {
                if (string.IsNullOrEmpty(directory))
                {
                    return "/";
                }

                if (!directory.StartsWith("/"))
                {
                    return "/" + directory;
                }
                return directory;
            }
            set { directory = value; }
        }


        public string Email { get; set; }


        public string FileName { get; set; }


        [DefaultValue(false)]
        public bool ForceSsl3 { get; set; }


        public override IImage ImageLarge => Image.ImageNamed(Resources.DataSourceDropBoxLarge);


        public override IImage ImageSmall => Image.ImageNamed(Resources.DataSourceDropBoxSmall);


        public override bool IsUpgradeRequired => false;


        [DefaultValue(false)]
        public bool ManualAuthentication { get; set; }

		/// <summary>
		/// Exposes the decrypted value of SafePassword, which is the form that gets serialized; an
		/// empty value is stored as empty without being encrypted.
		/// </summary>
		[XmlIgnore]
		public string Password
		{
			get
			{
				if (String.IsNullOrEmpty(SafePassword))
				{
					return String.Empty;
				}
				return EncryptionManager.DecryptBasic(SafePassword, GetEncryptionKey());
			}
			set
			{
				if (String.IsNullOrEmpty(value))
				{
					SafePassword = String.Empty;
				}
				else
				{
					SafePassword = EncryptionManager.EncryptBasic(value, GetEncryptionKey());
				}
			}
        }


        public string SafePassword { get; set; }

        [DefaultValue("")]
        public string SafeUserSecret { get; set; }

        [DefaultValue("")]
        public string SafeUserToken { get; set; }


        public override bool SupportMasterKey => true;


        public override bool SupportOfflineMode => true;


        public override string TypeName => "DropBox";

        [DefaultValue(true)]
        public bool UseCurrentDropBoxSession { get; set; }

        [DefaultValue(false)]
        public bool UseExpect100Continue { get; set; }

        /// <summary>
        /// Same scheme as Password: only the encrypted SafeUserSecret is serialized.
        /// </summary>
        [XmlIgnore]
        public string UserSecret
        {
            get
            {
                if (string.IsNullOrEmpty(SafeUserSecret))
                {
                    return string.Empty;
                }
                return EncryptionManager.DecryptBasic(SafeUserSecret, GetEncryptionKey());
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    SafeUserSecret = string.Empty;
                }
                else
                {
                    SafeUserSecret = EncryptionManager.EncryptBasic(value, GetEncryptionKey());
                }
            }
        }

        /// <summary>
        /// The token used for every Dropbox client; stored encrypted in SafeUserToken and replaced
        /// by CheckAuthenticationToken when it fails validation.
        /// </summary>
        [XmlIgnore]
        public string UserToken
        {
            get
            {
                if (string.IsNullOrEmpty(SafeUserToken))
                {
                    return string.Empty;
                }
                return EncryptionManager.DecryptBasic(SafeUserToken, GetEncryptionKey());
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    SafeUserToken = string.Empty;
                }
                else
                {
                    SafeUserToken = EncryptionManager.EncryptBasic(value, GetEncryptionKey());
                }
            }
        }

        /// <summary>
        /// Snapshot of the connection list taken at the outermost BeginBatch and saved in full by
        /// EndBatch.
        /// </summary>
        private List<Connection> BatchConnections { get; set; }

        #endregion

        #region Methods

        public static string GetAccessToken()
        {
            return UIService.GetDropboxAccessToken(DropBoxManager.ApiKey);
        }

        /// <summary>
        /// Returns false for an empty token or when no account comes back for it. Network failures
        /// (WebException) are rethrown so they are not taken as a bad token, and any other error
        /// gives false, which makes the caller ask for a new token.
        /// </summary>
        public static bool ValidateAccessToken(string accessToken)
        {
            try
            {
                if (string.IsNullOrEmpty(accessToken))
                {
                    return false;
                }

                var client = DropBoxManager.GetDropBoxClient(accessToken);
                // Blocks on the async call with Result, as do the other Dropbox calls in this
                // class.
                var account = client.Users.GetCurrentAccountAsync().Result;
                if (account == null)
                {
                    return false;
                }

                return true;
            }
            catch (Exception e)
            {
                LogManager.LogSilentError(e);
                if (ErrorManager.IsException<WebException>(e, string.Empty))
                {
                    throw;
                }
                return false;
            }
        }

        /// <summary>
        /// Copies this instance's Dropbox settings onto the given source after the base copy; a
        /// source of any other type only gets the base copy.
        /// </summary>
        public override void Assign(BaseConnectionDataSource dataSource)
        {
            base.Assign(dataSource);

            var cast = dataSource as DropBoxConnectionDataSource;
            if (cast == null)
            {
                return;
            }

            cast.FileName = FileName;
            cast.Email = Email;
            cast.AlwaysAskForPassword = AlwaysAskForPassword;

            cast.AllowRetry = AllowRetry;
            cast.Password = Password;
            cast.Directory = Directory;
            cast.UserSecret = UserSecret;
            cast.UserToken = UserToken;
            cast.UseCurrentDropBoxSession = UseCurrentDropBoxSession;
        }

        /// <summary>
        /// Only the outermost call loads the current list; nested calls just go on to the base.
        /// </summary>
        public override void BeginBatch()
        {
            if (!IsInBatch)
            {
                var connections = GetConnections();
                BatchConnections.Clear();
                BatchConnections.AddRange(connections);
            }

            base.BeginBatch();
        }

        /// <summary>
        /// Works on the batch list when a batch is active, otherwise on a fresh copy from
        /// GetConnections. In both cases the list is saved at once, so a delete is never deferred
        /// to EndBatch.
        /// </summary>
        public override bool DeleteConnection(Connection connection)
        {
            var connections = IsInBatch ? BatchConnections : new List<Connection>();
            if (!IsInBatch)
            {
                var cons = GetConnections();
                if (!ArrayUtils.IsNullOrEmpty(cons))
                    connections.AddRange(cons);
            }

			var ret = DoRemove(connections, connection);
            return SaveConnectionList(connections, true);
        }

        /// <summary>
        /// Runs the base first so that IsInBatch reflects the batch that just closed; the merged
        /// save happens only once no batch is active.
        /// </summary>
        public override void EndBatch()
        {
            base.EndBatch();
            if (!IsInBatch)
            {
                SaveConnections(BatchConnections);
            }
        }

        /// <summary>
        /// Downloads the remote file into the local cache only when IsExternallyUpdated says the
        /// server copy is newer or nothing has been downloaded yet, then always parses the local
        /// cache. A missing remote file gives an empty array; other errors are logged and rethrown.
        /// </summary>
        public override Connection[] GetConnections()
        {
            try
            {

                CheckAuthenticationToken();

                var client = DropBoxManager.GetDropBoxClient(UserToken);
                var file = FileUtils.Combine(Directory, FileName);
                var current = GetServerModifiedDate(client, file);
                if (IsExternallyUpdated(current))
                {
                    var taskDropboxContent = client.Files.DownloadAsync(file).Result;
                    var dropboxContent = taskDropboxContent.GetContentAsStringAsync().Result;
                    lock (fileWriteLock)
                    {
                        File.WriteAllText(Path.Combine(FileManager.GetDataSourceDirectory(this), FileName), dropboxContent);
                        // Set only after the write succeeds, so a failed write causes the next
                        // call to download again.
                        lastServerModifiedDate = current;
                    }
                }
                return LoadLocalRDMFile(FileUtils.Combine(FileManager.GetDataSourceDirectory(this), FileName));
            }
            catch (Exception e)
            {
                if (ErrorManager.IsException<ApiException<GetMetadataError>>(e))
                {
                    LogManager.LogSilentError(e);
                    return new Connection[0];
                }
                ErrorManager.IsException<WebException>(e, string.Empty);
                LogManager.LogSilentError(e);
                throw;
            }
        }

        /// <summary>
        /// Reads the local cache only, without contacting Dropbox, for offline mode.
        /// </summary>
        public override IEnumerable<Connection> LoadConnectionsFromCustomOfflineFile()
        {
            using (DebugStopwatchManager.Create("DropBoxConnectionDataSource.LoadConnectionsFromCustomOfflineFile", true, ProfilerLevel.Default))
            {
                return LoadData();
            }
        }

        /// <summary>
        /// Inside a batch the connection is just appended and saved at EndBatch. Outside one, the
        /// current list is fetched, any matching entry is removed through DoRemove, the connection
        /// is appended and the whole list is saved.
        /// </summary>
        public override bool? SaveConnection(Connection connection)
        {
            if (IsInBatch)
            {
                BatchConnections.Add(connection);
                return true;
            }

            var connections = new List<Connection>();
            var current = GetConnections();
            if (!ArrayUtils.IsNullOrEmpty(current))
                connections.AddRange(current);

            if (connection != null)
            {
				var ret = DoRemove(connections, connection);
                connections.Add(connection);
            }

            return SaveConnectionList(connections, true);
        }

        /// <summary>
        /// Clears the buffer before saving, so a failed save puts the list back through
        /// AssignSaveConnectionBuffer instead of leaving the old copy behind.
        /// </summary>
        public void SaveConnectionBuffer()
        {
            if (buffer == null)
            {
                return;
            }

            var toSave = buffer.ToList();
            buffer = null;
            var ret = SaveConnectionList(toSave, true);
        }

        /// <summary>
        /// Merges each given connection into the current remote list (remove the match, then
        /// append) and saves the result once; an empty list still rewrites the current content.
        /// </summary>
        public bool? SaveConnections(List<Connection> connectionList)
        {
            var connections = new List<Connection>();
            var current = GetConnections();
            if (!ArrayUtils.IsNullOrEmpty(current))
                connections.AddRange(current);

            if (connectionList.Count > 0)
            {
                foreach (var connection in connectionList)
                {
                    var ret = DoRemove(connections, connection);
                    connections.Add(connection);
                }
            }

            return SaveConnectionList(connections, true);
        }

        public override void SetDefaultSettings()
        {
            base.SetDefaultSettings();
            Name = "DropBox";
            FileName = "data.rdm";
        }

        /// <summary>
        /// Each tick retries any save left in the buffer.
        /// </summary>
        public override void Tick()
        {
            base.Tick();
            SaveConnectionBuffer();
        }

        protected Connection[] LoadData()
        {
            var xml = FileUtils.ReadAllText(FileUtils.Combine(FileManager.GetDataSourceDirectory(this), FileName));
            return ReadXml(xml);
        }

        #endregion

        /// <summary>
        /// Also checks the token. No previous download gives true; no server time gives false;
        /// otherwise it is true only for a strictly later time, e.g. last 10:00 and server 10:05
        /// gives true, while equal times give false.
        /// </summary>
        private bool IsExternallyUpdated(DateTime? serverModifiedDate)
        {
            CheckAuthenticationToken();
            if (!lastServerModifiedDate.HasValue)
            {
                return true;
            }

            if (!serverModifiedDate.HasValue)
            {
                return false;
            }

            var lastDate = lastServerModifiedDate.Value;
            var serverDate = serverModifiedDate;
            if (!serverDate.HasValue)
            {
                return false;
            }

            return lastDate < serverDate.GetValueOrDefault();
        }


        private static string GetEncryptionKey()
        {
            return "ENCRYPTION_KEY_PLACEHOLDER";
        }

        /// <summary>
        /// Returns null when no metadata comes back or when the path is not a file, such as a
        /// folder.
        /// </summary>
        private DateTime? GetServerModifiedDate(DropboxClient client, string remoteFile)
        {
            var meta = client.Files.GetMetadataAsync(remoteFile).Result;
            if (meta == null)
            {
                return null;
            }

            var fileMetadata = meta.AsFile;
            if (fileMetadata == null)
            {
                return null;
            }

            return fileMetadata.ServerModified;
        }

        /// <summary>
        /// Only a ".rdm" file is read as this application's XML. For the importer formats the
        /// source is marked read-only before the extension is checked, so an unknown extension also
        /// ends read-only with an empty array; in vault mode these formats throw.
        /// </summary>
        private Connection[] LoadLocalRDMFile(string localFile)
        {
            if(Path.GetExtension(FileName) == ".rdm")
            {
                return ReadXml(File.ReadAllText(localFile));
            }

            if (ApplicationService.IsVault)
            {
                throw new Exception(Resources.RoyalTsImportVaultNotSupportedErrorMsg);
            }

            IsReadOnly = true;
            switch (Path.GetExtension(FileName))
            {
                case ".rtsz":
                    return RoyalTSImporter.Import(localFile);
                case ".rtsz2":
                    return RoyalTSV2Importer.Import(localFile);
                case ".rtsz3":
                    return RoyalTSV3Importer.Import(localFile);
            }
            return new Connection[0];
        }

        /// <summary>
        /// Writes the local file first and uploads that same file with overwrite mode, so the cache
        /// and the remote copy match after a success. Empty XML returns false without touching
        /// either.
        /// </summary>
        private bool SaveConnectionList(List<Connection> connectionList, bool bufferOnError)
        {
            try
            {

                var ret = DoRemove(connectionList, null);

                var xml = WriteXml(connectionList.ToArray());
                if (string.IsNullOrEmpty(xml))
                {
                    return false;
                }

                var localFile = FileUtils.Combine(FileManager.GetDataSourceDirectory(this), FileName);
                File.WriteAllText(localFile, xml);
                try
                {
                    var remoteFile = FileUtils.Combine(Directory, FileName);
                    var client = DropBoxManager.GetDropBoxClient(UserToken);
                    using (var fileStream = new FileStream(FileUtils.Combine(FileManager.GetDataSourceDirectory(this), FileName), FileMode.Open))
                    {
                        client.Files.UploadAsync(remoteFile, Dropbox.Api.Files.WriteMode.Overwrite.Instance, false, DateTime.Now, false, fileStream).Wait();
                    }
                    return true;
                }
                catch (Exception e)
                {
                    LogService.LogSilentError(e);
                }
                // Reached only when the upload failed; the local file is already written, and the
                // list is buffered and true is returned so Tick can upload it later.
                return AssignSaveConnectionBuffer(connectionList, true); 
            }
            catch (Exception e)
            {
                LogManager.LogSilentError(e);
                // A failure before the upload buffers the list only when bufferOnError is set;
                // every caller here passes true.
                return AssignSaveConnectionBuffer(connectionList, bufferOnError);
            }
        }

        /// <summary>
        /// Returns the flag itself, so the caller's result says whether the list was kept for a
        /// retry.
        /// </summary>
        private bool AssignSaveConnectionBuffer(List<Connection> connectionList, bool @default)
        {
            if (@default)
            {
                buffer = connectionList.ToArray();
            }
            return @default;
        }

        /// <summary>
        /// A rejected token leads to the user prompt; an empty result means the user cancelled and
        /// aborts the operation. A new token is persisted at once so it is not asked for again.
        /// </summary>
        private void CheckAuthenticationToken()
        {
            if(ValidateAccessToken(UserToken))
            {
                return;
            }

            UserToken = GetAccessToken();
            if (string.IsNullOrEmpty(UserToken))
            {
                throw new UserCancelConnectionException();
            }

            ReSerializeDataSource();
        }

        /// <summary>
        /// Replaces the options entry with the same ID by this instance, so the new encrypted token
        /// is written when the options are saved.
        /// </summary>
        private void ReSerializeDataSource()
        {
            var current = OptionManager.Options.DataSourceList.FirstOrDefault(dataSource => dataSource.ID == ID);
            OptionManager.Options.DataSourceList.Remove(current);
            OptionManager.Options.DataSourceList.Add(this);
            OptionManager.SaveOptions(false);
        }
    }
}
