namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The root entry's own part: the data version the data source's entries were migrated to.
    /// </summary>
    public class RootConnection
    {
        public int DataVersion { get; set; }
    }
}
