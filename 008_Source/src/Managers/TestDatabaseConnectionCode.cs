namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// How a test connection to a database server ended.
    /// </summary>
    public enum TestDatabaseConnectionCode
    {
        Matched,
        EmptyConnection,
        NotMatched,
        InvalidDatabase
    }
}
