namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The host and credentials a data entry holds: those of its web login when it has one, else those of its credentials.
    /// </summary>
    public static class ConnectionBusinessHelper
    {
        public static string GetDataEntryHost(Connection connection)
        {
            return IsWeb(connection) ? connection.DataEntry.UrlMain ?? string.Empty : string.Empty;
        }

        public static string GetDataEntryHostUserName(Connection connection)
        {
            return IsWeb(connection) ? connection.DataEntry.WebUserName : connection.DataEntry.UserName;
        }

        public static string GetDataEntryHostDomain(Connection connection)
        {
            return IsWeb(connection) ? connection.DataEntry.WebDomain : connection.DataEntry.Domain;
        }

        public static string GetDataEntryHostPassword(Connection connection)
        {
            return IsWeb(connection) ? connection.DataEntry.WebPassword : connection.DataEntry.Password;
        }

        private static bool IsWeb(Connection connection)
        {
            return connection.DataEntry.HasType(DataEntryConnectionType.Web) || connection.DataEntry.HasType(DataEntryConnectionType.Website);
        }
    }
}
