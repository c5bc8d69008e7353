/*
 * Exposes connection-definition queries as a service. Every member forwards unchanged to the
 * static ConnectionDefinitionManager, so this class keeps no state and adds no checks. Its
 * results, including the type tests, depend entirely on that manager.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using System;

namespace Daldevel.RemoteDesktopManager.Services
{
    public class ConnectionDefinitionService : IConnectionDefinitionService
    {

        #region Properties

        public string ServiceName
        {
            get { return "Connection Definition Service"; }
        }

        /// <summary>
        /// Read from ConnectionDefinitionManager on each access rather than stored.
        /// </summary>
        public Guid DefaultRepositoryID
		{
			get { return ConnectionDefinitionManager.DefaultRepositoryID; }
		}

		#endregion

		public BrowserExtensionMetaData GetBrowserExtensionMetaData(Connection connection)
		{
			return ConnectionDefinitionManager.GetBrowserExtensionMetaData(connection);
		}

		public string GetHost(Connection connection)
        {
            return ConnectionDefinitionManager.GetHost(connection);

		}

		public string GetUrl(Connection connection)
		{
            return ConnectionDefinitionManager.GetUrl(connection);
        }

		/// <summary>
		/// The checkForTemplate flag is passed through unchanged to the matching manager test, here
		/// and in the type tests below.
		/// </summary>
		public bool IsContactType(Connection connection, bool checkForTemplate)
        {
            return ConnectionDefinitionManager.IsContactType(connection, checkForTemplate);
        }

        public bool IsCredentialType(Connection connection, bool checkForTemplate)
        {
            return ConnectionDefinitionManager.IsCredentialType(connection, checkForTemplate);
        }

        public bool IsDataEntryType(Connection connection, bool checkForTemplate)
        {
            return ConnectionDefinitionManager.IsDataEntryType(connection, checkForTemplate);
        }

        public bool IsDocumentType(Connection connection, bool checkForTemplaye)
        {
            return ConnectionDefinitionManager.IsDocumentType(connection, checkForTemplaye);
        }

        /// <summary>
        /// This is the only type test with a default, so callers may omit checkForTemplate and get
        /// false.
        /// </summary>
        public bool IsGroupType(Connection connection, bool checkForTemplate = false)
        {
            return ConnectionDefinitionManager.IsGroupType(connection, checkForTemplate);
        }

        public bool IsSessionScriptToolType(Connection connection, bool checkForTemplate)
		{
            return ConnectionDefinitionManager.IsSessionScriptToolType(connection, checkForTemplate);
        }

        public bool IsSessionType(Connection connection, bool checkForTemplate)
        {
            return ConnectionDefinitionManager.IsSessionType(connection, checkForTemplate);
        }
    }
}
