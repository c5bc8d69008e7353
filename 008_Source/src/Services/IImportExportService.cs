using System.Collections.Generic;
using System.Security;
using System.Text;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IImportExportService : IService
    {
        void AddXmlNode(StringBuilder xml, string name, string value, bool ignoreIfEmpty = false);

        string ExistList(string computer, string ip);

        void ExportConnectionToCsvFile(IEnumerable<Connection> connections, string fileName, string password);

        void ExportConnectionToHtmlFile(Connection[] connections, string fileName, string password);

        void ExportConnectionToXmlFile(Connection[] connections, string fileName, string password);

        void ExportDataSource(string fileName, Business.DataSources.BaseConnectionDataSource dataSource);

        void ExportToCsvFile(string fileName, Connection[] connections, bool includeDetails);

        void ExportToRDMFile(string fileName, Connection[] connections, bool includeCredentials, bool logExport, bool inludeRelated, SecureString masterKey = null, bool removeAllGroups = false);

        void ExportToRDPFile(Connection connection, string fileName, OpenConnectionMode openConnectionMode);

        string GetXmlNode(string name, string value);

        Business.DataSources.BaseConnectionDataSource[] ImportDataSource(string fileName);

        ImportResult ImportFromRDMFile(string currentGroup, string fileName, ImportParameter parameters = null);

        ImportResult ImportFromRDMFile(string currentGroup, Connection[] connections, bool callBeforeImportFromFile = true, ImportParameter parameters = null);

        void ImportOrLinkFiles(IEnumerable<string> fileNames, bool silent, string currentGroup);

        Connection[] ReadConnectionsFromRDMFile(string fileName);

        string WriteToRDP(Connection connection, OpenConnectionMode openConnectionMode);
    }
}
