using Dropbox.Api;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The application's Dropbox keys, the Dropbox client of an access token, and Dropbox paths.
    /// </summary>
    public static class DropBoxManager
    {
        public const string ApiKey = "rdm-android";

        public const string AppSecret = "rdm-android-secret";

        public static DropboxClient GetDropBoxClient(string accessToken)
        {
            return new DropboxClient(accessToken);
        }

        /// <summary>
        /// A Dropbox path: forward slashes, one leading slash, no trailing slash; the root is "".
        /// </summary>
        public static string FixupPath(string path)
        {
            var trimmed = (path ?? string.Empty).Replace('\\', '/').Trim('/');
            return trimmed.Length == 0 ? string.Empty : "/" + trimmed;
        }
    }
}
