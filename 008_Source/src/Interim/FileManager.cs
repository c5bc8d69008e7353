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
    }
}
