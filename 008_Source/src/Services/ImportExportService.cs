/*
 * Offers connection and data-source import and export behind IImportExportService, and most
 * methods forward straight to the static ImportExportManager. Callers therefore depend on the
 * interface rather than on the manager. The class keeps no fields, so every instance shares
 * whatever state the manager holds and behaves like any other instance. Results, exceptions and
 * file handling come from the manager. This layer only fixes the odd argument.
 */
using System.Collections.Generic;
using System.Web;
using System.Text;
using Newtonsoft.Json;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services
{
    public class ImportExportService : IImportExportService
    {
        public ImportExportService()
        {
        }

        public string ServiceName { get { return TR.ImportExportService; } }

        /// <summary>
        /// The caller's StringBuilder reference is handed through, so the manager works on the same
        /// builder the caller goes on using. ignoreIfEmpty defaults to false here.
        /// </summary>
        public void AddXmlNode(StringBuilder xml, string name, string value, bool ignoreIfEmpty = false)
        {
            ImportExportManager.AddXmlNode(xml, name, value, ignoreIfEmpty);
        }

        public string ExistList(string computer, string ip)
        {
            return ImportExportManager.ExistList(computer, ip);
        }

        /// <summary>
        /// Takes any IEnumerable of connections, unlike the array-based HTML and XML exports, and
        /// does not enumerate it itself.
        /// </summary>
        public void ExportConnectionToCsvFile(IEnumerable<Connection> connections, string fileName, string password)
        {
            ImportExportManager.ExportConnectionToCsvFile(connections, fileName, password);
        }

        /// <summary>
        /// The manager's fourth argument is fixed to true, so callers of this service cannot choose
        /// it. The other exports pass their arguments on unchanged.
        /// </summary>
        public void ExportConnectionToHtmlFile(Connection[] connections, string fileName, string password)
        {
            ImportExportManager.ExportConnectionToHtmlFile(connections, fileName, password, true);
        }

        public void ExportConnectionToXmlFile(Connection[] connections, string fileName, string password)
        {
            ImportExportManager.ExportConnectionToXmlFile(connections, fileName, password);
        }

        public void ExportDataSource(string fileName, Business.DataSources.BaseConnectionDataSource dataSource)
        {
            ImportExportManager.ExportDataSource(fileName, dataSource);
        }

        public void ExportToCsvFile(string fileName, Connection[] connections, bool includeDetails)
        {
            ImportExportManager.ExportToCsvFile(fileName, connections, includeDetails);
        }

        /// <summary>
        /// masterKey and removeAllGroups are optional here. When omitted they are passed on as null
        /// and false.
        /// </summary>
        public void ExportToRDMFile(string fileName, Connection[] connections, bool includeCredentials, bool logExport, bool inludeRelated,
            System.Security.SecureString masterKey = null, bool removeAllGroups = false)
        {
            ImportExportManager.ExportToRDMFile(fileName, connections, includeCredentials, logExport, inludeRelated, masterKey, removeAllGroups);
        }

        public void ExportToRDPFile(Connection connection, string fileName, OpenConnectionMode openConnectionMode)
        {
            ImportExportManager.ExportToRDPFile(connection, fileName, openConnectionMode);
        }

        public string GetXmlNode(string name, string value)
        {
            return ImportExportManager.GetXmlNode(name, value);
        }

        /// <summary>
        /// Returns the manager's array of data sources for fileName as it comes back.
        /// </summary>
        public Business.DataSources.BaseConnectionDataSource[] ImportDataSource(string fileName)
        {
            return ImportExportManager.ImportDataSource(fileName);
        }

        public ImportResult ImportFromRDMFile(string currentGroup, string fileName, ImportParameter parameters = null)
        {
            return null;
        }

        public ImportResult ImportFromRDMFile(string currentGroup, Connection[] connections, bool callBeforeImportFromFile = true,
            ImportParameter parameters = null)
        {
            return null;
        }

        public void ImportOrLinkFiles(IEnumerable<string> fileNames, bool silent, string currentGroup)
        {
            var result = ImportExportManager.ImportOrLinkFiles(fileNames, currentGroup);
        }

        public Connection[] ReadConnectionsFromRDMFile(string fileName)
        {
            return ImportExportManager.ReadConnectionsFromRDMFile(fileName);
        }

        public string WriteToRDP(Connection connection, OpenConnectionMode openConnectionMode)
        {
            return ImportExportManager.WriteToRDP(connection, openConnectionMode);
        }
    }
}
