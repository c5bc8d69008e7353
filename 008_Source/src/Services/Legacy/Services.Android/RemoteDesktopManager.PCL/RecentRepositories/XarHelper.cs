/*
 * Pulls one named entry out of a xar archive by running the external xar tool twice. The first run
 * lists the archive to find the entry's stored name, matched without regard to case; the second
 * extracts that name into a fresh temporary folder. The extracted file's path is returned, or null
 * when the archive, the entry or the extracted file is missing.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public static class XarHelper
    {
        public static string ExtractFileFromXarFile(string xarFilename, string internalFilename, out string tempDirectory)
        {
            // Check that the file exists
            if (!System.IO.File.Exists(xarFilename))
            {
                tempDirectory = null;
                return null;
            }

            // Create a temporary folder

            string tempRoot = System.IO.Path.GetTempPath();
            // A GUID name gives each call its own folder. This class never removes it, even on the
            // later null returns, so the caller owns its cleanup through the out value.
            tempDirectory = System.IO.Path.Combine(tempRoot, System.Guid.NewGuid().ToString());
            System.IO.Directory.CreateDirectory(tempDirectory);

            // Extract the xar into the temporary folder
            // List the content of the xar file to find the filename (case sensitivity issues)

            string outputFileName = RunListXar(xarFilename, internalFilename);
            if (string.IsNullOrEmpty(outputFileName))
            {
                return null;
            }

            System.Diagnostics.Process process = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
            {
                FileName = "xar",
                Arguments = string.Format("-x -f \"{0}\" \"{1}\"", EscapeArgument(xarFilename), EscapeArgument(outputFileName)),
                UseShellExecute = false,
                WorkingDirectory = tempDirectory
            });

            process.WaitForExit();

            // Check that the file exists after extraction

            string outputPath = System.IO.Path.Combine(tempDirectory, outputFileName);
            if (!System.IO.File.Exists(outputPath))
            {
                return null;
            }

            return outputPath;
        }

        private static string RunListXar(string xarFilename, string internalFilename)
        {
            System.Diagnostics.Process process = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
            {
                FileName = "xar",
                Arguments = string.Format("-t -f \"{0}\"", EscapeArgument(xarFilename)),
                UseShellExecute = false,
                RedirectStandardOutput = true
            });

            string result = null;
            string line;
            // Output is read to the end even after a match, so the redirected pipe is drained
            // before WaitForExit.
            while ((line = process.StandardOutput.ReadLine()) != null)
            {
                // Only the first match is kept, in the archive's own casing. Asking for
                // "Info.plist" when the listing holds "info.plist" yields "info.plist", which the
                // extraction step then requests.
                if (result == null && string.Equals(line, internalFilename, System.StringComparison.OrdinalIgnoreCase))
                {
                    result = line;
                }
            }

            process.WaitForExit();

            return result;
        }

        private static string EscapeArgument(string value)
        {
            // Backslashes are doubled before quotes are escaped, so a"b becomes a\"b and the added
            // backslash is not doubled again.
            return value == null ? null : value.Replace("\\", "\\\\").Replace("\"", "\\\"");
        }

    }
}
