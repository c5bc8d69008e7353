namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The settings of a synchronizer entry: what it reads the entries from, where, and where mismatched entries go.
    /// </summary>
    public class SyncConnection
    {
        public SyncConnectionType SyncType { get; set; }

        public string ConnectionSubType { get; set; }

        public bool AutomaticSync { get; set; }

        public bool IsSilent { get; set; }

        public string EntryMismatchDestinationGroup { get; set; }

        public string DestinationGroup { get; set; }

        public string Region { get; set; }

        public string ServiceUrl { get; set; }

        public string AccessKey { get; set; }

        public string SecretKey { get; set; }
    }
}
