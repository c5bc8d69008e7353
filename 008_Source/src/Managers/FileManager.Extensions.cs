using System.IO;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Where the application's extensions lie: a folder in its files folder.
    /// </summary>
    public static partial class FileManager
    {
        private static string ExtensionsDirectoryName
        {
            get { return Path.Combine(ApplicationSupportDirectory, "Extensions"); }
        }
    }
}
