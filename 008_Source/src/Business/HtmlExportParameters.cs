using System.Security;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// How entries are exported to HTML: the password that protects secret values, whether they may be written in
    /// clear without one, whether the entries' passwords and states are written, and the look of the page.
    /// </summary>
    public class HtmlExportParameters
    {
        public SecureString Password { get; set; } = new SecureString();

        public bool AllowUnencryptedPassword { get; set; }

        public bool IncludeConnectionPassword { get; set; } = true;

        public bool ShowState { get; set; }

        public HtmlExportMode Mode { get; set; }
    }
}
