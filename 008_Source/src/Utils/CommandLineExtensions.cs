using System;
using System.Diagnostics;
using System.IO;

namespace Daldevel.Utils
{
    /// <summary>
    /// Runs a command line through the system shell.
    /// </summary>
    public static class CommandLineExtensions
    {
        public static bool RunCommandLine(this string commandLine, bool useDefaultWorkingDirectory, string workingDirectory, bool waitForExit, int timeout, bool showError, bool pause)
        {
            if (string.IsNullOrEmpty(commandLine))
            {
                return false;
            }

            var startInfo = new ProcessStartInfo("/bin/sh", "-c \"" + commandLine.Replace("\"", "\\\"") + "\"")
            {
                UseShellExecute = false,
                WorkingDirectory = useDefaultWorkingDirectory || string.IsNullOrEmpty(workingDirectory) ? Path.GetTempPath() : workingDirectory
            };

            try
            {
                using (var process = Process.Start(startInfo))
                {
                    if (!waitForExit)
                    {
                        return true;
                    }

                    if (timeout > 0)
                    {
                        return process.WaitForExit(timeout * 1000) && process.ExitCode == 0;
                    }

                    process.WaitForExit();
                    return process.ExitCode == 0;
                }
            }
            catch (Exception ex)
            {
                if (showError)
                {
                    Daldevel.RemoteDesktopManager.Managers.LogManager.LogError(ex);
                }

                return false;
            }
        }
    }
}
