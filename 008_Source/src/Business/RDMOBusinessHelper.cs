namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Entry data kept beside an entry in a data source's table.
    /// </summary>
    public static class RDMOBusinessHelper
    {
        /// <summary>
        /// The entry's searchable details (host and user name) as one line.
        /// </summary>
        public static string GetMetaDataString(Connection connection)
        {
            return connection == null ? null : string.Join("|", connection.Host, connection.HostUserName);
        }
    }
}
