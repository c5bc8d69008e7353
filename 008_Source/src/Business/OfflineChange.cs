namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// An entry changed offline: the offline copy, the data it was made from, the entry as it is online, and whether
    /// the user accepts applying it online.
    /// </summary>
    public class OfflineChange
    {
        public Connection Offline { get; set; }

        public string OriginalXml { get; set; }

        public Connection Live { get; set; }

        public bool? Accept { get; set; }
    }
}
