using System;
using System.IO;
using Android.App;
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The members of FileManager (Services.Android/FileManager.cs) that the entry manager calls.
    /// </summary>
    public static partial class FileManager
    {
        public static string ApplicationDirectory
        {
            get { return Application.Context.ApplicationInfo.DataDir; }
        }

        public static string ExecutablePath
        {
            get
            {
                return Path.Combine(Application.Context.FilesDir.AbsolutePath, Services.ApplicationManager.Descriptor.ExecutableName);
            }
        }

        public static string TempDirectory
        {
            get { return Application.Context.CacheDir.AbsolutePath; }
        }

        public static string GetFileName(string path)
        {
            if (String.IsNullOrEmpty(path) || path.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                return String.Empty;
            }

            return Path.GetFileName(path.Trim('"'));
        }

        public static string GetOfflineFileName(BaseConnectionDataSource connectionDataSource, string @extension = null)
        {
            var dataSource = connectionDataSource ?? ConnectionManager.DataSource;
            var directory = Path.Combine(LocalApplicationDirectory, dataSource.ID.ToString().ToUpper());
            Directory.CreateDirectory(directory);
            var fileName = Path.Combine(directory, "Offline.db");
            return String.IsNullOrEmpty(extension) ? fileName : Path.ChangeExtension(fileName, extension);
        }

        public static string CurrentDataSourceDirectory
        {
            get
            {
                return GetDataSourceDirectory(ConnectionManager.DataSource);
            }
        }

        public static string GetDataSourceDirectory(BaseConnectionDataSource dataSource)
        {
            if (dataSource == null)
                return null;

            string directory = Path.Combine(Application.Context.FilesDir.AbsolutePath, dataSource.ID.ToString().ToUpper());

            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            return directory;
        }

        public static string CurrentPlayListDirectory
        {
            get
            {
                var path = CurrentDataSourceDirectory;
                if (String.IsNullOrEmpty(path))
                {
                    return null;
                }

                var playListDir = Path.Combine(path, "PlayLists") + Path.DirectorySeparatorChar;

                if (!Directory.Exists(playListDir))
                {
                    Directory.CreateDirectory(playListDir);
                }

                return playListDir;
            }
        }

        public static string CurrentFavoriteFolderListFileName
        {
            get
            {
                var path = CurrentDataSourceDirectory;

                if (String.IsNullOrEmpty(path))
                {
                    return String.Empty;
                }

                return Path.Combine(path, "Favorite.xml");
            }
        }

        public static string DefaultTypeTemplateDirectory
        {
            get
            {
                var path = Path.Combine(Application.Context.FilesDir.AbsolutePath, "images", "types") + Path.DirectorySeparatorChar;

                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                return path;
            }
        }

        public static void WriteAllText(string fileName, string text)
        {
            File.WriteAllText(fileName, text);
        }

        public static bool IsPVMFile(string fileName)
        {
            return (Path.GetExtension(fileName.ToLower()) == Business.FileExtension.PVM.ToLower());
        }

        public static bool IsRDMFile(string fileName)
        {
            var ext = Path.GetExtension(fileName.ToLower());

            if (ext == Business.FileExtension.RDM.ToLower())
            {
                var content = Daldevel.Utils.FileUtils.ReadAllText(fileName);
                if (!Daldevel.Utils.SerializationUtils.IsXml(content))
                {
                    return true;
                }
                return content.Contains("<RDMExportData ");
            }

            return ext == Business.FileExtension.XML.ToLower();
        }

        public static bool IsRDPConfigurationFile(string fileName)
        {
            return (Path.GetExtension(fileName.ToLower()) == Business.FileExtension.RDPConfiguration.ToLower());
        }

        public static bool IsVNCConfigurationFile(string fileName)
        {
            return (Path.GetExtension(fileName.ToLower()) == Business.FileExtension.VNCConfiguration.ToLower());
        }

        public const string DefaultConfigurationBaseName = "Default.cfg";

        public enum OptionSourceEnum
        {
            Unknown,
            InstallDir,
            LocalApplicationSettings,
            RoamingApplicationSettings,
            Registry,
            Override
        }

        public static OptionSourceEnum OptionSource { get; private set; } = OptionSourceEnum.Unknown;

        public static string BaseOptionFileName
        {
            get { return Services.ApplicationManager.Descriptor.OptionFileName; }
        }

        public static string BackupOptionFileName
        {
            get { return Path.ChangeExtension(CurrentOptionFileName, ".bak"); }
        }

        public static string CurrentOptionExtensionFileName
        {
            get { return Path.Combine(Application.Context.FilesDir.AbsolutePath, Services.ApplicationManager.Descriptor.OptionExtensionFileName); }
        }

        public static string BackupOptionExtensionFileName
        {
            get { return Path.ChangeExtension(CurrentOptionExtensionFileName, ".bak"); }
        }

        public static string CurrentOptionLayoutFileName
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Services.ApplicationManager.Descriptor.OptionLayoutFileName); }
        }

        public static string DefaultConfigurationFileName
        {
            get { return DefaultConfigurationBaseName; }
        }

        public static string LocalApplicationSubDirectory
        {
            get { return Services.ApplicationManager.Descriptor.LocalApplicationSubDirectory; }
        }

        public static string LocalOptionFileNameRaw
        {
            get { return BaseOptionFileName; }
        }

        public static string LocalRoamingOptionFileNameRaw
        {
            get { return BaseOptionFileName; }
        }

        public static string RootOptionFileName
        {
            get { return BaseOptionFileName; }
        }

        public static string GetFileMD5Hash(string filename)
        {
            if (string.IsNullOrEmpty(filename)) return null;
            if (!File.Exists(filename)) return null;
            return Daldevel.Utils.EncryptionUtils.CreateMD5Hash(File.ReadAllText(filename));
        }

        public static string OfflineDataDirectory
        {
            get { return Path.Combine(LocalApplicationDirectory, ConnectionManager.DataSource.ID.ToString().ToUpper()); }
        }

        public static string RepositoriesFileName
        {
            get { return Path.Combine(OfflineDataDirectory, "repositories.json"); }
        }

        public static string[] GetOfflineDataFileNames()
        {
            var directory = OfflineDataDirectory;
            return Directory.Exists(directory) ? Directory.GetFiles(directory, "*.dat") : new string[0];
        }

        public static string GetOfflineUserInfoFileName(BaseConnectionDataSource connectionDataSource)
        {
            return connectionDataSource.ID + "-UserInfo.xml";
        }
    }
}
