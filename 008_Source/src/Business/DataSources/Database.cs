namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// MySQL account settings of the MySQL data source: the server's master account and the privileges granted on
    /// the data source's schema to administrators and to users.
    /// </summary>
    public static class Database
    {
        public const string Master = "root";

        public const string AdminPrivileges = "ALL PRIVILEGES";

        public const string UserPrivileges = "SELECT, INSERT, UPDATE, DELETE, EXECUTE, SHOW VIEW, CREATE TEMPORARY TABLES, LOCK TABLES";
    }
}
