/*
 * Supplies manifest text and HTML style strings. The four HTML properties and ServiceName return
 * TR members directly on each get. The GetText overloads read named manifests through
 * ManifestManager, one with an explicit Encoding and one without.
 */
using System.Text;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services
{
    public class ManifestService : IManifestService
    {
        public ManifestService()
        {
        }

        public string DiffPlexHtml { get { return TR.DiffPlexHtml; } }

        public string EntryInformationReportHtmlStyle { get { return TR.Entry_InformationReportHtmlStyle; } }

        public string ExportHtmlStyle { get { return TR.ExportHtmlStyle; } }

        public string MyDataSourceInformationHtmlStyle { get { return TR.MyDataSourceInformationHtmlStyle; } }

        public string ServiceName { get { return TR.ManifestService; } }

        public string GetText(string manifestName)
        {
            return ManifestManager.GetText(manifestName);
        }

        public string GetText(string manifestName, Encoding encoding)
        {
            return ManifestManager.GetText(manifestName, encoding);
        }
    }
}
