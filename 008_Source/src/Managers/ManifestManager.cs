using System;
using System.IO;
using System.Linq;
using System.Text;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Reads the text of a resource embedded in the application's assembly, by its full name or the end of it.
    /// </summary>
    public static class ManifestManager
    {
        public static string GetText(string manifestName)
        {
            return GetText(manifestName, Encoding.UTF8);
        }

        public static string GetText(string manifestName, Encoding encoding)
        {
            var assembly = typeof(ManifestManager).Assembly;
            var resourceName = assembly.GetManifestResourceNames()
                .FirstOrDefault(n => n == manifestName || n.EndsWith("." + manifestName, StringComparison.OrdinalIgnoreCase));
            if (resourceName == null)
            {
                return null;
            }

            using (var stream = assembly.GetManifestResourceStream(resourceName))
            using (var reader = new StreamReader(stream, encoding))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
