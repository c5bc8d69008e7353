using System;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// Which family an entry belongs to, and its host and address.
    /// </summary>
    public interface IConnectionDefinitionService : IService
    {
        Guid DefaultRepositoryID { get; }

        BrowserExtensionMetaData GetBrowserExtensionMetaData(Connection connection);

        string GetHost(Connection connection);

        string GetUrl(Connection connection);

        bool IsContactType(Connection connection, bool checkForTemplate);

        bool IsCredentialType(Connection connection, bool checkForTemplate);

        bool IsDataEntryType(Connection connection, bool checkForTemplate);

        bool IsDocumentType(Connection connection, bool checkForTemplaye);

        bool IsGroupType(Connection connection, bool checkForTemplate = false);

        bool IsSessionScriptToolType(Connection connection, bool checkForTemplate);

        bool IsSessionType(Connection connection, bool checkForTemplate);
    }
}
