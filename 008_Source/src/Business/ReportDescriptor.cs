using System;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A report the application writes as HTML, and the style sheet it is written with.
    /// </summary>
    public class ReportDescriptor
    {
        /// <summary>
        /// The style sheet of a report: the one the options hold for the report, else the built-in sheet of that name.
        /// </summary>
        public static string GetCssText(string cssName, Guid reportID)
        {
            string css = Kernel.ReportService.GetOptionReportCSS(reportID);

            if (!string.IsNullOrEmpty(css))
            {
                return css;
            }

            return ManifestManager.GetText(cssName) ?? string.Empty;
        }
    }
}
