namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Values shared by the whole application.
    /// </summary>
    public static class Globals
    {
        public static string RepositoryId => ConnectionManager.DataSource?.RepositoryID;
    }
}
