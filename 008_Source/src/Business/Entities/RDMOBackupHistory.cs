using System;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>
    /// One online backup of a data source.
    /// </summary>
    public class RDMOBackupHistory
    {
        public int ID { get; set; }

        public string DataSourceName { get; set; }

        public DateTime Date { get; set; }

        public string MachineName { get; set; }

        public string UserName { get; set; }

        public int EntryCount { get; set; }

        public int ItemCount { get; set; }

        public bool ManualBackup { get; set; }

        public bool Star { get; set; }

        public string Note { get; set; }
    }
}
