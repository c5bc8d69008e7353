using System;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The root entry of the loaded data source: it carries the data source's own settings.
    /// </summary>
    public static class RootConnectionManager
    {
        public static Connection RootConnection { get; set; }

        public static bool HasRootConnection => RootConnection != null;

        public static void Clear()
        {
            RootConnection = null;
        }

        public static void EnsureRootConnectionExists()
        {
            if (RootConnection == null)
            {
                RootConnection = new Connection { ID = Guid.NewGuid(), ConnectionType = ConnectionType.RootConnection, Name = "Root" };
            }
        }

        public static bool CanEditRoot => HasRootConnection && SecurityManager.EnableEdit(RootConnection);

        public static bool CanAddInRoot => SecurityManager.IsAdministrator || CanEditRoot;

        public static bool HasCredentialRoot => HasRootConnection && (!string.IsNullOrEmpty(RootConnection.Credentials.CredentialConnectionID) || !string.IsNullOrEmpty(RootConnection.Credentials.UserName));

        public static void Save(Connection connection)
        {
            DataSourceManager.DataSource.SaveConnection(connection);
            RootConnection = connection;
        }
    }
}
