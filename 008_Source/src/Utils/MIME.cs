using System.Collections.Generic;

namespace Daldevel.Utils
{
    /// <summary>
    /// The MIME types of the file extensions the application hands to other apps.
    /// </summary>
    public static class MIME
    {
        public const string UnknownMIME = "application/unknown";

        public static readonly Dictionary<string, string> ExtensionToMime = new Dictionary<string, string>
        {
            { ".rdm", "application/xml" },
            { ".xml", "application/xml" },
            { ".txt", "text/plain" },
            { ".log", "text/plain" },
            { ".csv", "text/csv" },
            { ".html", "text/html" },
            { ".htm", "text/html" },
            { ".pdf", "application/pdf" },
            { ".zip", "application/zip" },
            { ".json", "application/json" },
            { ".png", "image/png" },
            { ".jpg", "image/jpeg" },
            { ".jpeg", "image/jpeg" },
            { ".gif", "image/gif" },
            { ".rdp", "application/x-rdp" },
            { ".vnc", "application/x-vnc" },
        };
    }
}
