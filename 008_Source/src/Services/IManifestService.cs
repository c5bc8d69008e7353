using System.Text;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IManifestService : IService
    {
        string DiffPlexHtml { get; }
        string EntryInformationReportHtmlStyle { get; }
        string ExportHtmlStyle { get; }
        string MyDataSourceInformationHtmlStyle { get; }
        string GetText(string manifestName);
        string GetText(string manifestName, Encoding encoding);
    }
}
