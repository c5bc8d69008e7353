using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Daldevel.RemoteDesktopManager.Services
{
    public class FileService : IFileService
    {
        public FileService()
        {
        }

        public string ApplicationDataDirectory { get { return Managers.FileManager.ApplicationSupportDirectory; } }

        public string ApplicationDirectory { get { return Managers.FileManager.ApplicationDirectory; } }

        public string ConnectionLogFileName { get { return Managers.FileManager.ConnectionLogFileName; } }

        public string DbLogFileName { get { return Managers.FileManager.DbLogFileName; } }

        public string DefaultConfigurationFileName { get { return Managers.FileManager.DefaultConfigurationFileName; } }

        public string ExecutablePath { get { return Managers.FileManager.ExecutablePath; } }

        public string ForbiddenPasswordFileName { get { return string.Empty; } }

        public string LocalApplicationDirectory { get { return Managers.FileManager.LocalApplicationDirectory; } }

        public string LogDebugFileName { get { return Managers.FileManager.LogDebugFileName; } }

        public string LogFileName { get { return Managers.FileManager.LogFileName; } }

        public string ServiceName { get { return "FileService"; } }

        public string TempDirectory { get { return Managers.FileManager.TempDirectory; } }

        public string GetDirectoryName(string path)
        {
            return Managers.FileManager.GetDirectoryName(path);
        }

        public string GetFileMD5Hash(string filename)
        {
            return Managers.FileManager.GetFileMD5Hash(filename);
        }

        public string GetFileName(string path)
        {
            return Managers.FileManager.GetFileName(path);
        }

        public string GetFullPath(string filename)
        {
            return Managers.FileManager.GetFullPath(filename);
        }

        public string GetOfflineFileName(BaseConnectionDataSource connectionDataSource)
        {
            return Managers.FileManager.GetOfflineFileName(connectionDataSource, null);
        }

        public string ReplaceInvalidChars(string fileName)
        {
            return Managers.FileManager.ReplaceInvalidChars(fileName);
        }

        public void WriteAllText(string fileName, string text)
        {
            Managers.FileManager.WriteAllText(fileName, text);
        }
    }
}
