/*
 * Exposes application paths, log file names and a few file helpers through IFileService by reading
 * from the static FileManager. Each property is evaluated on every access rather than cached, so
 * it follows whatever the manager returns at that moment. Two members are not straight
 * pass-throughs: ForbiddenPasswordFileName is a constant, and GetOfflineFileName supplies its own
 * second argument to the manager.
 */
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Daldevel.RemoteDesktopManager.Services
{
    public class FileService : IFileService
    {
        public FileService()
        {
        }

        /// <summary>
        /// This property maps onto FileManager.ApplicationSupportDirectory, not onto a manager
        /// property with the same name, so changing that manager property changes this value.
        /// </summary>
        public string ApplicationDataDirectory { get { return RemoteDesktopManager.Managers.FileManager.ApplicationSupportDirectory; } }

        public string ApplicationDirectory { get { return RemoteDesktopManager.Managers.FileManager.ApplicationDirectory; } }

        public string ConnectionLogFileName { get { return RemoteDesktopManager.Managers.FileManager.ConnectionLogFileName; } }

        public string DbLogFileName { get { return RemoteDesktopManager.Managers.FileManager.DbLogFileName; } }

        public string DefaultConfigurationFileName { get { return RemoteDesktopManager.Managers.FileManager.DefaultConfigurationFileName; } }

        public string ExecutablePath { get { return RemoteDesktopManager.Managers.FileManager.ExecutablePath; } }

        /// <summary>
        /// Returns string.Empty without consulting FileManager, so callers that test this value
        /// always see an empty name.
        /// </summary>
        public string ForbiddenPasswordFileName { get { return string.Empty; } }

        public string LocalApplicationDirectory { get { return RemoteDesktopManager.Managers.FileManager.LocalApplicationDirectory; } }

        public string LogDebugFileName { get { return RemoteDesktopManager.Managers.FileManager.LogDebugFileName; } }

        public string LogFileName { get { return RemoteDesktopManager.Managers.FileManager.LogFileName; } }

        public string ServiceName { get { return "FileService"; } }

        public string TempDirectory { get { return RemoteDesktopManager.Managers.FileManager.TempDirectory; } }

        public string GetDirectoryName(string path)
        {
            return RemoteDesktopManager.Managers.FileManager.GetDirectoryName(path);
        }

        public string GetFileMD5Hash(string filename)
        {
            return RemoteDesktopManager.Managers.FileManager.GetFileMD5Hash(filename);
        }

        public string GetFileName(string path)
        {
            return RemoteDesktopManager.Managers.FileManager.GetFileName(path);
        }

        public string GetFullPath(string filename)
        {
            return RemoteDesktopManager.Managers.FileManager.GetFullPath(filename);
        }

        /// <summary>
        /// The manager overload takes a second argument, which is passed here as null, while the
        /// interface exposes only the data source.
        /// </summary>
        public string GetOfflineFileName(BaseConnectionDataSource connectionDataSource)
        {
            return RemoteDesktopManager.Managers.FileManager.GetOfflineFileName(connectionDataSource, null);
        }

        public string ReplaceInvalidChars(string fileName)
        {
            return RemoteDesktopManager.Managers.FileManager.ReplaceInvalidChars(fileName);
        }

        /// <summary>
        /// The manager does all the writing, and any exception it raises reaches the caller
        /// unhandled by this wrapper.
        /// </summary>
        public void WriteAllText(string fileName, string text)
        {
            RemoteDesktopManager.Managers.FileManager.WriteAllText(fileName, text);
        }
    }
}
