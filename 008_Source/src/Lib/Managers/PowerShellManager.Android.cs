/*
 * Holds process-wide PowerShell settings, a flag and a drive letter defaulting to 'P', while
 * opening a cmdlet always throws.
 */
namespace Daldevel.RemoteDesktopManager.Managers
{
    using System;

    public static class PowerShellManager
    {
        public static bool IsPowerShell { get; set; }

        public static char CurrentDriveChar { get; set; } = 'P';

        public static void OpenCmdLet()
        {
            throw new PlatformNotSupportedException();
        }
    }
}
