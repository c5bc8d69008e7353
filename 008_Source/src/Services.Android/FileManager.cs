/*
 * Works out where the Android build keeps its files and offers small helpers for file names, paths
 * and file types. Most locations sit under the app's internal files directory, and each data
 * source gets a subfolder named after its upper-cased ID. Several getters create the directory
 * they return the first time they are read, so reading them touches the file system. Option file
 * names come from settable overrides that fall back to the application descriptor when left empty.
 * The offline database path is built from the data source, the repository ID and an option that
 * moves it to a shared folder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.OS;
using Android.Provider;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Application = Android.App.Application;


namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class FileManager
    {
        public const string DefaultConfigurationBaseName = "Default.cfg";
        public const string OFFLINE_DB = "offline.db";
        public const string OFFLINE_DB_EXTENSION = ".db";
        /// <summary>
        /// Not used by GetMIMEType, which returns MIME.UnknownMIME for unknown types.
        /// </summary>
        public const string UNKNNOWN_MIME_TYPE = "application/unknown";
        private const string DataDirectoryName = "Data";
        
        public static string ApplicationDirectory
        {
            get { return Application.Context.ApplicationInfo.DataDir; }
        }

        public static string ApplicationSupportDirectory
        {
            get { return Application.Context.FilesDir.AbsolutePath; }
        }

        /// <summary>
        /// Uses the configured log folder only when it is set and exists on disk, otherwise the app
        /// files directory; a configured path that no longer exists falls back silently.
        /// </summary>
        public static string ConnectionLogFileName
        {
            get
            {
                var logDir = !String.IsNullOrEmpty(OptionManager.Options.ApplicationLogPath)
                    && Directory.Exists(OptionManager.Options.ApplicationLogPath)
                    ? OptionManager.Options.ApplicationLogPath
                    : ApplicationSupportDirectory;

                return FileUtils.Combine(logDir, "connection.log");
            }
        }

        /// <summary>
        /// Returns empty when DataSourceManager has no data source or when the directory for
        /// ConnectionManager's data source comes back null or empty; reading it can create that
        /// directory.
        /// </summary>
        public static string CurrentFavoriteFolderListFileName
        {
            get
            {
                if (DataSourceManager.DataSource == null)
                {
                    return string.Empty;
                }

                var path = CurrentDataSourceDirectory;

                if (String.IsNullOrEmpty(path))
                {
                    return String.Empty;
                }

                return FileUtils.Combine(path, "Favorite.xml");
            }
        }


        public static string CustomImagePath
        {
            get
            {
                return null;
            }
        }

        public static string DataSourceDefaultDirectory
        {
            get
            {
                // Already an absolute path, so combining it with another base later returns it
                // unchanged.
                return Path.Combine(Application.Context.FilesDir.AbsolutePath, "RDMNow");
            }
        }

        public static string DbLogFileName
        {
            get
            {
                // Sits in the app data directory, not the files directory, and is named after the
                // application name plus "-db.log".
                return FileUtils.Combine(ApplicationDirectory, Kernel.ApplicationService.ApplicationName + "-db.log");
            }
        }

        // readonly
        public static string LocalApplicationDirectory
        {
            get { return FileManager.ApplicationSupportDirectory; }
        }

        public static string TempDirectory
        {
            // Android cache directory, whose contents the system may delete when storage runs low.
            get { return Application.Context.CacheDir.AbsolutePath; }
        }

        /// <summary>
        /// Keeps only the last 1,000,000 bytes of the log. A file of 1,500,000 bytes is rewritten
        /// with bytes 500,000 to 1,499,999. A file of at most 1,000,000 bytes, or no file, is left
        /// alone.
        /// </summary>
        public static void CleanLogFile()
        {
            var ret = GetLastBytes(1000000, FileManager.LogFileName);

            if (ret.Length < 1000000)
            return;

            File.WriteAllBytes(FileManager.LogFileName, ret);
        }

        public static string GetDataSourcesDirectory()
        {
            // Because the second argument is absolute, Path.Combine returns it as is, so the
            // result is DataSourceDefaultDirectory.
            string directory = Path.Combine(Application.Context.FilesDir.AbsolutePath, FileManager.DataSourceDefaultDirectory);

            if (!Directory.Exists(directory))
            {
                FileUtils.CreateDirectory(directory);
            }

            return directory;
        }

        /// <summary>
        /// Appends ".provider" to the package name, so a package "a.b" gives "a.b.provider".
        /// </summary>
        public static string GetFileProviderAuthority()
        {
            return $"{Application.Context.ApplicationInfo.PackageName}.provider";
        }

        /// <summary>
        /// Reads the whole file into memory and returns a copy of its tail. A missing file gives an
        /// empty array, and a file shorter than lastBytes is returned whole.
        /// </summary>
        public static byte[] GetLastBytes(int lastBytes, string fileName)
        {
            if (!File.Exists(fileName))
                return new byte[0];

            var result = new List<byte>(File.ReadAllBytes(fileName));
            return result.Count <= lastBytes ? result.ToArray() : result.GetRange(result.Count - lastBytes, lastBytes).ToArray();
        }

        /// <summary>
        /// Only access-denied errors are caught and shown to the user. Any other I/O error reaches
        /// the caller.
        /// </summary>
        public static void WriteAllText(string fileName, string text)
        {
            try
            {
                File.WriteAllText(fileName, text);
            }
            catch (UnauthorizedAccessException e)
            {
                bool isCanceled = UIService.ShowErrorDetailMessage(e);
            }
        }

        public static string BackupOptionExtensionFileName
        {
            get
            {
                // Path.ChangeExtension swaps the last extension, so "settings.xml" becomes
                // "settings.bak" in the same folder.
                return Path.ChangeExtension(CurrentOptionExtensionFileName, ".bak");
            }
        }
        public static string BackupOptionFileName
        {
            get
            {
                return Path.ChangeExtension(CurrentOptionFileName, ".bak");
            }
        }

        /// <summary>
        /// Override fields for the four option file names. Null or empty means "use the
        /// descriptor's value", so setting one to empty restores the default.
        /// </summary>
        private static string _baseOptionExtensionFileName;
        private static string _baseOptionFileName;
        private static string _baseOptionLayoutFileName;
        private static string _baseOptionQuickToolbarFileName;

        public static string BaseOptionExtensionFileName
        {
            get
            {
                // An empty override counts as unset, not as an empty file name.
                if (string.IsNullOrEmpty(_baseOptionExtensionFileName))
                {
                    return ApplicationManager.Descriptor.OptionExtensionFileName;
                }

                return _baseOptionExtensionFileName;
            }
            set
            {
                _baseOptionExtensionFileName = value;
            }
        }

        public static string BaseOptionFileName
        {
            get
            {
                if (string.IsNullOrEmpty(_baseOptionFileName))
                {
                    return ApplicationManager.Descriptor.OptionFileName;
                }

                return _baseOptionFileName;
            }
            set
            {
                _baseOptionFileName = value;
            }
        }

        public static string BaseOptionLayoutFileName
        {
            get
            {
                if (string.IsNullOrEmpty(_baseOptionLayoutFileName))
                {
                    return ApplicationManager.Descriptor.OptionLayoutFileName;
                }

                return _baseOptionLayoutFileName;
            }
            set
            {
                _baseOptionLayoutFileName = value;
            }
        }

        public static string BaseOptionQuickToolbarFileName
        {
            get
            {
                if (string.IsNullOrEmpty(_baseOptionQuickToolbarFileName))
                {
                    return ApplicationManager.Descriptor.OptionQuickToolbarFileName;
                }

                return _baseOptionQuickToolbarFileName;
            }
            set
            {
                _baseOptionQuickToolbarFileName = value;
            }
        }

        public static string CurrentDataSourceDirectory
        {
            get
            {
                // Follows ConnectionManager's current data source. It is null when there is none,
                // and a directory is created when there is one.
                return GetDataSourceDirectory(ConnectionManager.DataSource);
            }
        }

        /// <summary>
        /// Gives each data source its own folder under the files directory, named by its ID
        /// upper-cased, and creates it when it is missing. A null data source gives null and
        /// creates nothing.
        /// </summary>
        public static string GetDataSourceDirectory(BaseConnectionDataSource dataSource)
        {
            if (dataSource == null)
                return null;

            string directory = Path.Combine(Application.Context.FilesDir.AbsolutePath, dataSource.ID.ToString().ToUpper());

            if (!Directory.Exists(directory))
            {
                FileUtils.CreateDirectory(directory);
            }

            return directory;
        }

        public static string CurrentOptionExtensionFileName
        {
            get
            {
                // The extension and main option files are rooted in the Android files directory,
                // unlike the layout file below.
                return Path.Combine(Application.Context.FilesDir.AbsolutePath, BaseOptionExtensionFileName);
            }
        }

        public static string CurrentOptionFileName
        {
            get
            {
                return Path.Combine(Application.Context.FilesDir.AbsolutePath, BaseOptionFileName);
            }
        }

        public static string CurrentOptionLayoutFileName
        {
            get
            {
                // Rooted in the .NET ApplicationData special folder rather than the Android files
                // directory.
                return Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), BaseOptionLayoutFileName);
            }
        }

        public static string CurrentOptionQuickToolbarFileName
        {
            get
            {
                // Returns the bare name with no directory, so callers resolve it against their own
                // working location.
                return BaseOptionQuickToolbarFileName;
            }
        }

        public static string CurrentPlayListDirectory
        {
            get
            {
                // Null here means there is no current data source, and the method returns null
                // before creating anything.
                var path = CurrentDataSourceDirectory;
                if (String.IsNullOrEmpty(path))
                {
                    return null;
                }

                // The trailing slash lets callers add a file name by plain concatenation.
                var playListDir = StringUtils.EnsureTraillingSlash(Path.Combine(path, "PlayLists"));

                if (!Directory.Exists(playListDir))
                {
                    FileUtils.CreateDirectory(playListDir);
                }

                return playListDir;
            }
        }

        public static string DefaultConfigurationFileName
        {
            get
            {
                return DefaultConfigurationBaseName;
            }
        }

        public static string DefaultExportFileName
        {
            get
            {
                return "offline" + ApplicationManager.Descriptor.DefaultExtension;
            }
        }

        public static string DefaultLayoutFileName
        {
            get { return ApplicationManager.Descriptor.DefaultLayoutFileName; }
        }

        public static string DefaultTypeTemplateDirectory
        {
            get
            {
                // Built as ApplicationDataRoot/images/types/ with the platform separator and a
                // trailing slash, then created when it is missing.
                var path = StringUtils.EnsureTraillingSlash(FileExplorer.ApplicationDataRoot + Path.DirectorySeparatorChar + "images" + Path.DirectorySeparatorChar + "types");

                if (!Directory.Exists(path))
                {
                    FileUtils.CreateDirectory(path);
                }

                return path;
            }
        }

        public static string ExecutablePath
        {
            get
            {
                // Base for LogFileName and LogDebugFileName, which only change its extension.
                return Path.Combine(Application.Context.FilesDir.AbsolutePath, ApplicationManager.Descriptor.ExecutableName);
            }
        }

        /// <summary>
        /// Base directory for file extension
        /// </summary>
        public static string ExtensionsDirectory
        {
            get
            {
                // ExtensionsDirectoryName is returned exactly as it is, and the directory is
                // created first when it is missing.
                if (!Directory.Exists(ExtensionsDirectoryName))
                {
                    Directory.CreateDirectory(ExtensionsDirectoryName);
                }

                return ExtensionsDirectoryName;
            }
        }

        public static bool ForceLocalApplicationFolder { get; set; }

        private static string _localApplicationSubDirectory;

        public static string LocalApplicationSubDirectory
        {
            get
            {
                if (string.IsNullOrEmpty(_localApplicationSubDirectory))
                {
                    return ApplicationManager.Descriptor.LocalApplicationSubDirectory;
                }

                return _localApplicationSubDirectory;
            }
            set
            {
                _localApplicationSubDirectory = value;
            }
        }

        /// <summary>
        /// LocalOptionFileNameRaw, LocalRoamingOptionFileNameRaw and RootOptionFileName all return
        /// the same unqualified base option name.
        /// </summary>
        public static string LocalOptionFileNameRaw
        {
            get
            {
                return BaseOptionFileName;
            }
        }

        public static string LocalRoamingOptionFileNameRaw
        {
            get
            {
                return BaseOptionFileName;
            }
        }
        public static string LogDebugFileName
        {
            get
            {
                // ChangeExtension replaces only the last extension, so "app.exe" gives
                // "app.log.debug".
                return Path.ChangeExtension(ExecutablePath, ".log.debug");
            }
        }

        public static string LogFileName
        {
            get
            {
                return Path.ChangeExtension(ExecutablePath, ".log");
            }
        }
        public static string OfflineDataDirectory
        {
            get
            {
                // Needs a current data source, because a null ConnectionManager.DataSource throws
                // here. It gives the same folder as GetOfflineFileName when the current-directory
                // option is off.
                return Path.Combine(FileManager.LocalApplicationDirectory, ConnectionManager.DataSource.ID.ToString().ToUpper());
            }
        }

        /// <summary>
        /// Starts as Unknown, and only this class can assign it.
        /// </summary>
        public static OptionSourceEnum OptionSource { get; private set; } = OptionSourceEnum.Unknown;

        public static string ProgramFilesDirectory
        {
            get
            {
                return System.Environment.GetFolderPath(System.Environment.SpecialFolder.ProgramFiles);
            }
        }

        public static string RepositoriesFileName
        {
            get
            {
                return FileUtils.Combine(OfflineDataDirectory, "repositories.json");
            }
        }

        public static string RootOptionFileName
        {
            get
            {
                return BaseOptionFileName;
            }
        }
        public static string TrayNotifierDirectory
        {
            get
            {
                return "TrayNotifiers";
            }
        }

        private static bool IsRunningInServer
        {
            get
            {
                // True only when both the terminal-services check and the server check hold.
                return SystemUtils.IsRunningInTerminalServices && SystemUtils.IsServer;
            }
        }

        /// <summary>
        /// Does nothing for null, empty or missing directories. Any failure from Process.Start is
        /// logged silently and not rethrown.
        /// </summary>
        public static void BrowseFolder(string directory)
        {
            try
            {
                if (!String.IsNullOrEmpty(directory))
                {
                    if (Directory.Exists(directory))
                    {
                        Process.Start(directory);
                    }
                }
            }
            catch (Exception e)
            {
                LogManager.LogSilentError(e);
            }
        }

        /// <summary>
        /// Copies the layout file into memory so the file handle is closed when the using block
        /// ends. The caller owns the returned MemoryStream and reads it from position zero. Returns
        /// null when no default layout file exists.
        /// </summary>
        public static Stream GetDefaultLayout()
        {
            if (!File.Exists(FileManager.DefaultLayoutFileName))
                return null;

            using (var stream = new FileStream(FileManager.DefaultLayoutFileName, FileMode.Open))
            {
                var memoryStream = new MemoryStream();

                Daldevel.Utils.StreamUtils.Copy(stream, memoryStream);
                memoryStream.Position = 0;

                return memoryStream;
            }
        }

        /// <summary>
        /// After quotes are removed, a path that already ends in a separator is returned unchanged.
        /// "/a/b/c.txt" gives "/a/b", and "c.txt" with no separator gives an empty string.
        /// </summary>
        public static string GetDirectoryName(string path)
        {
            path = path.RemoveQuotes();

            if (String.IsNullOrEmpty(path) || path.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                return path;
            }

            var pos = path.LastIndexOf(Path.DirectorySeparatorChar);

            if (pos < 0)
            {
                return String.Empty;
            }

            return path.Substring(0, pos);
        }

        /// <summary>
        /// Returns null for empty or invalid input or when there is no path list, and an empty
        /// string when no match is found. A name with no extension gets the default add-in
        /// extension appended before the search.
        /// </summary>
        public static string GetExecutablePath(string filename)
        {
            filename = filename.RemoveQuotes();

            if (String.IsNullOrEmpty(filename))
            {
                return null;
            }

            if (!filename.IsFilePathValid())
            {
                return null;
            }

            if (Path.GetExtension(filename) == String.Empty)
            {
                filename += FileExtension.DefaultAddInDllNamingConvention;
            }

            var pathArray = SystemUtils.GetEnvironmentPaths;

            if (pathArray == null)
            {
                return null;
            }

            // Searches the environment paths in their listed order and returns the first folder
            // that holds the file.
            foreach (var path in pathArray)
            {
                string tmp = FileUtils.Combine(path, filename);

                if (File.Exists(tmp))
                {
                    return tmp;
                }
            }

            return String.Empty;
        }

        public static string GetFileMD5Hash(string filename)
        {
            if (string.IsNullOrEmpty(filename)) return null;
            if (!File.Exists(filename)) return null;
            // Hashes the decoded text content, not the raw bytes. Missing files and empty names
            // give null.
            return Daldevel.Utils.EncryptionUtils.CreateMD5Hash(File.ReadAllText(filename));
        }

        /// <summary>
        /// Mirror of GetDirectoryName. "/a/b/c.txt" gives "c.txt", a name with no separator is
        /// returned whole, and a trailing separator gives an empty string.
        /// </summary>
        public static string GetFileName(string path)
        {
            path = path.RemoveQuotes();

            if (String.IsNullOrEmpty(path) || path.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                return String.Empty;
            }

            var pos = path.LastIndexOf(Path.DirectorySeparatorChar);

            if (pos < 0)
            {
                return path;
            }

            return path.Substring(pos + 1, path.Length - pos - 1);
        }

        public static string GetFileTypeNameFromExtension(string extension)
        {
            try
            {
                string fileName;
                if (!String.IsNullOrEmpty(extension))
                {
                    // For ".rdp" this creates an empty placeholder "Default.cfg.rdp" in the
                    // extensions directory, so GetFileTypeName has a real file to inspect.
                    fileName = Path.Combine(FileManager.ExtensionsDirectory, FileManager.DefaultConfigurationBaseName + extension);

                    if (!File.Exists(fileName))
                    {
                        File.WriteAllText(fileName, String.Empty);
                    }
                }
                else
                {
                    // With no extension, the extensions directory itself is inspected instead of a
                    // placeholder file.
                    fileName = FileManager.ExtensionsDirectory;
                }

                var fileTypeName = FileUtils.GetFileTypeName(fileName);

                return String.IsNullOrEmpty(fileTypeName) ? String.Empty : fileTypeName;
            }
            catch (Exception file)
            {
                LogManager.LogSilentError(file);
                // Null signals a failure that has already been logged. An empty string means no
                // type name was found.
                return null;
            }
        }

        public static string GetFullPath(string fileName) {
            try
            {
                return FileUtils.GetFullPath(fileName);
            }
            catch {
                // Any failure to resolve the path gives back the input unchanged.
                return fileName;
            }
        }

        /// <summary>
        /// Matches on the lower-cased extension including its dot, so "Report.PDF" looks up ".pdf".
        /// A missing name, no extension or an extension not in the table all give MIME.UnknownMIME.
        /// </summary>
        public static string GetMIMEType(string fileName)
        {
            if (String.IsNullOrEmpty(fileName))
            {
                return MIME.UnknownMIME;
            }

            var ext = Path.GetExtension(fileName);

            if (string.IsNullOrEmpty(ext))
            {
                return MIME.UnknownMIME;
            }

            ext = ext.ToLower();

            if (MIME.ExtensionToMime.ContainsKey(ext))
            {
                return MIME.ExtensionToMime[ext];
            }

            return MIME.UnknownMIME;
        }

        public static string[] GetOfflineDataFileNames()
        {
            var directory = FileManager.OfflineDataDirectory;

            if (!Directory.Exists(directory))
            {
                return new string[0];
            }

            // Lists only "*.dat" files, then drops any whose extension is the database extension
            // or whose name contains "offline.db". A missing folder gives an empty array.
            return Directory.GetFiles(directory, "*.dat").Where(filename => Path.GetExtension(filename) != FileManager.OFFLINE_DB_EXTENSION && 
                                                                   !filename.Contains(FileManager.OFFLINE_DB)).ToArray();
        }

        public static string GetOfflineFileName(BaseConnectionDataSource connectionDataSource, string @extension = null)
        {
            // A null argument falls back to the current data source, which must then exist.
            var dataSource = connectionDataSource ?? ConnectionManager.DataSource;

            string directory = Path.Combine(FileManager.LocalApplicationDirectory, dataSource.ID.ToString().ToUpper());

            // The option moves offline files out of the per-ID folder into the shared data sources
            // directory.
            if (OptionManager.Options.UseCurrentDirectoryForOffline)
            {
                directory = FileManager.GetDataSourcesDirectory();
            }

            if (!Directory.Exists(directory))
            {
                FileUtils.CreateDirectory(directory);
            }

            var fileName = FileUtils.Combine(directory, FileManager.OFFLINE_DB);

            // The default repository uses "offline.db". Any other repository uses its ID in lower
            // case, so ID "ABC" gives "abc.db".
            if (!RepositoryManager.IsDefault(dataSource.RepositoryID))
            {
                fileName = FileUtils.Combine(directory, dataSource.RepositoryID.ToLowerInvariant() + FileManager.OFFLINE_DB_EXTENSION);
            }
            
            if (String.IsNullOrEmpty(extension))
            {
                return fileName;
            }

            // Swaps ".db" for the requested extension, so ".bak" turns "abc.db" into "abc.bak".
            return Path.ChangeExtension(fileName, extension);
        }

        public static string GetOfflineUserInfoFileName(BaseConnectionDataSource connectionDataSource)
        {
            // Returns a bare file name made from the data source ID plus "-UserInfo.xml", with no
            // directory, so the caller picks the folder.
            return connectionDataSource.ID + "-UserInfo.xml";
        }

        public static bool IsPVMFile(string fileName)
        {
            // Case-insensitive extension check, the same as the RDP and VNC checks below. Throws
            // on a null name.
            return (Path.GetExtension(fileName.ToLower()) == FileExtension.PVM.ToLower());
        }

        /// <summary>
        /// An RDM-extension file counts as RDM if its content is not XML, or if it is XML
        /// containing an RDMExportData element. Any ".xml" file counts without its content being
        /// read.
        /// </summary>
        public static bool IsRDMFile(string fileName)
        {
            var ext = Path.GetExtension(fileName.ToLower());

            if (ext == FileExtension.RDM.ToLower())
            {
                var content = FileUtils.ReadAllText(fileName);
                if (!SerializationUtils.IsXml(content))
                {
                    return true;
                }
                return content.Contains("<RDMExportData ");
            }

            return ext == FileExtension.XML.ToLower();
        }

        public static bool IsRDPConfigurationFile(string fileName)
        {
            return (Path.GetExtension(fileName.ToLower()) == FileExtension.RDPConfiguration.ToLower());
        }

        public static bool IsVNCConfigurationFile(string fileName)
        {
            return (Path.GetExtension(fileName.ToLower()) == FileExtension.VNCConfiguration.ToLower());
        }

        public static string ReplaceInvalidChars(string name)
        {
            if (String.IsNullOrEmpty(name))
            {
                return name;
            }
            // Validate path
            name = name.Replace(':', '-').Replace('\\', '-').TrimIllegalChars();
            return name;
        }

        /// <summary>
        /// Shows a validation message naming the application and returns false when the executable
        /// file does not exist.
        /// </summary>
        public static bool ValidateInstalledApplication(string applicationName, string executable)
        {
            if (!File.Exists(executable))
            {
                UIService.ShowValidationMessage(string.Format(MsgResources.UnableToFindTheXApplicationMakeSureItSInstalled, applicationName));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Possible places the options were loaded from, with Unknown as the starting value of
        /// OptionSource.
        /// </summary>
        public enum OptionSourceEnum
        {
            Unknown,
            InstallDir,
            LocalApplicationSettings,
            RoamingApplicationSettings,
            Registry,
            Override
        }
    }
}
