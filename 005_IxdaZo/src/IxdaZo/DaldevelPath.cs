using System;
using System.IO;

namespace IxdaZo
{
    /// <summary>
    /// Where the application's native libraries are installed, per processor architecture: the folder of the
    /// application's assemblies.
    /// </summary>
    public static class DaldevelPath
    {
        public static string InstallationPath_arm64_v8a => Path.GetDirectoryName(typeof(DaldevelPath).Assembly.Location);

        public static string InstallationPath_armeabi => Path.GetDirectoryName(typeof(DaldevelPath).Assembly.Location);
    }
}
