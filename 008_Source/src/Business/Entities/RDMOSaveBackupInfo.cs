namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>
    /// An online backup being saved.
    /// </summary>
    public class RDMOSaveBackupInfo
    {
        public string DataSourceName { get; set; }

        public string MachineName { get; set; }

        public string UserName { get; set; }

        public int EntryCount { get; set; }

        public int ItemCount { get; set; }

        public bool ManualBackup { get; set; }

        public bool Star { get; set; }
    }
}
