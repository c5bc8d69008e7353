namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// The statements that load a database data source's entries; [[##Table##]] stands for the table prefix.
    /// </summary>
    public static class DatabaseQuerySql
    {
        public const string LoadConnectionsV1 = @"SELECT c.[ID], c.[Data], c.[SecurityGroup] FROM [[[##Table##]]Connection] c WITH(NOLOCK)";

        public const string GetRootGroupSqlV1 = @"SELECT c.[ID], c.[Data], c.[SecurityGroup] FROM [Connection] c WITH(NOLOCK) WHERE c.[ConnectionType] = @type";
    }
}
