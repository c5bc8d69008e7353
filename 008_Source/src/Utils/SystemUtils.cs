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
        /// Whether the system is Windows XP or a later Windows.
        /// </summary>
        public static bool IsWindowsXPOrBetter => Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version >= new Version(5, 1);

        /// <summary>
        /// Whether the process runs with the administrator's rights (root outside Windows).
        /// </summary>
        public static bool IsElevatedPrivilege
        {
            get
            {
                using (var identity = System.Security.Principal.WindowsIdentity.GetCurrent())
                {
                    return new System.Security.Principal.WindowsPrincipal(identity).IsInRole(System.Security.Principal.WindowsBuiltInRole.Administrator);
                }
            }
        }

        /// <summary>
        /// Whether the process runs in a remote desktop (terminal services) session.
        /// </summary>
        public static bool IsRunningInTerminalServices => (Environment.GetEnvironmentVariable("SESSIONNAME") ?? string.Empty).StartsWith("RDP-", StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// The id of the session the process runs in.
        /// </summary>
        public static int GetTerminalServicesSessionID => System.Diagnostics.Process.GetCurrentProcess().SessionId;
    }
}
