using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The members of TemplateManager (Android/Managers/TemplateManager.cs) that the entry manager calls.
    /// </summary>
    public static partial class TemplateManager
    {
        private static readonly SortableBindingList<Connection> shareTemplates = new SortableBindingList<Connection>();

        public static SortableBindingList<Connection> SharedTemplates => shareTemplates;

        public static SortableBindingList<Connection> LocalTemplates => OptionManager.Options.Templates;

        public static void AddSharedTemplate(Connection connection, bool addConnection = true)
        {
            shareTemplates.Add(connection);
        }

        public static Connection CreateDefaultTypeTemplate(ConnectionType connectionType, string connectionSubType, bool allowNull, string currentGroup)
        {
            return null;
        }

        public static Connection CreateFromTemplate(string id)
        {
            var template = LocalTemplates.Concat(SharedTemplates).FirstOrDefault(t => t.ID.ToString() == id);
            return template?.Copy(null);
        }

        public static Connection SelectTemplate()
        {
            return null;
        }

        public static void InitializeTemplateInstance(Connection connection)
        {
            connection.SharedTemplate = false;
        }

        public static Connection CreateMyPersonalCredentials(bool allowNull = false)
        {
            if (allowNull)
            {
                return null;
            }

            Connection defaultCredentialConnection = ConnectionManager.CreateConnectionInstance(ConnectionType.Credential, false);
            defaultCredentialConnection.Name = Properties.BusinessResources.CredentialSourceMode_MyDefault;
            return defaultCredentialConnection;
        }
    }
}
