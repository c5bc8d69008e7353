using System;
using System.IO;
using Android.App;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The members of FileManager (Services.Android/FileManager.cs) that the entry manager calls.
    /// </summary>
    public static partial class FileManager
    {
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
    }
}
