using System;

namespace Daldevel.Utils
{
    /// <summary>
    /// Facts about the running process.
    /// </summary>
    public static class SystemUtils
    {
        /// <summary>
        /// Whether the process runs as a 32-bit process.
        /// </summary>
        public static bool RunningInX86
        {
            get { return !Environment.Is64BitProcess; }
        }

        public static string OSInfo => Environment.OSVersion.VersionString;

        /// <summary>
        /// Whether the process runs in a remote desktop (terminal services) session.
        /// </summary>
        public static bool IsRunningInTerminalServices
        {
            get { return (Environment.GetEnvironmentVariable("SESSIONNAME") ?? string.Empty).StartsWith("RDP-", StringComparison.OrdinalIgnoreCase); }
        }

        /// <summary>
        /// Whether the system is a server edition of Windows (never on this platform).
        /// </summary>
        public static bool IsServer
        {
            get { return false; }
        }

        /// <summary>
        /// The folders of the PATH environment variable.
        /// </summary>
        public static string[] GetEnvironmentPaths
        {
            get { return Environment.GetEnvironmentVariable("PATH")?.Split(new[] { System.IO.Path.PathSeparator }, StringSplitOptions.RemoveEmptyEntries); }
        }
    }
}
