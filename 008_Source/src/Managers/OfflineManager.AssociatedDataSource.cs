namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class OfflineManager
    {
        /// <summary>
        /// Whether the entries shown belong to a data source (online, or through its offline copy).
        /// </summary>
        public static bool HasAssociatedDataSource()
        {
            return ConnectionManager.DataSource != null;
        }
    }
}
