using System.IO;
using Android.App;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Where the data sources' files lie in the app's files folder.
    /// </summary>
    public static partial class FileManager
    {
        public static string DataSourceDefaultDirectory
        {
            get { return Path.Combine(Application.Context.FilesDir.AbsolutePath, "RDMNow"); }
        }

        public static string LocalApplicationDirectory
        {
            get { return Application.Context.FilesDir.AbsolutePath; }
        }

        public static string CurrentOptionFileName
        {
            get { return Path.Combine(Application.Context.FilesDir.AbsolutePath, BaseOptionFileName); }
        }

        public static string GetDataSourcesDirectory()
        {
            var directory = DataSourceDefaultDirectory;
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            return directory;
        }

        public static string GetFullPath(string fileName)
        {
            try
            {
                return FileUtils.GetFullPath(fileName);
            }
            catch
            {
                return fileName;
            }
        }
    }
}
