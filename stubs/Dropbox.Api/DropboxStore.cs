// Stands in for the Dropbox service's storage: the folder that holds the account's files, from the setting
// RDM_DROPBOX_ROOT (default: a Dropbox folder under the user's local application data).
using System;
using System.IO;

namespace Dropbox.Api
{
    internal static class DropboxStore
    {
        public static string Root
        {
            get
            {
                var root = Environment.GetEnvironmentVariable("RDM_DROPBOX_ROOT");
                if (string.IsNullOrEmpty(root))
                {
                    root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Dropbox");
                }

                return Directory.CreateDirectory(root).FullName;
            }
        }

        /// <summary>
        /// The local file of a Dropbox path ("/folder/file").
        /// </summary>
        public static string LocalPath(string path)
        {
            var relative = (path ?? string.Empty).Replace('\\', '/').Trim('/');
            if (relative.Split('/') is var parts && Array.IndexOf(parts, "..") >= 0)
            {
                throw new ArgumentException("Malformed path: " + path, nameof(path));
            }

            return Path.Combine(Root, relative);
        }
    }
}
