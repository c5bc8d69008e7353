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
    }
}
