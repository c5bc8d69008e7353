namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// Names shared by the database data sources' SQL: parameter names and the security group column.
    /// </summary>
    public static class DatabaseConstants
    {
        public const string UnsafeRepositoryID = nameof(UnsafeRepositoryID);

        public const string GlobalRepositoryID = nameof(GlobalRepositoryID);

        public const string SafeRepositoryID = nameof(SafeRepositoryID);

        public const string CachePattern = nameof(CachePattern);

        public const string SecurityGroupField = "SecurityGroup";
    }
}
