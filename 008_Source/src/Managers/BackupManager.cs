using System;
using System.IO;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Keeps a copy of the entries of a data source in the backup folder, when a folder is set.
    /// </summary>
    public static class BackupManager
    {
        public static string BackupDirectory { get; set; }

        public static void Backup(BaseConnectionDataSource dataSource, Connection[] connections, int entryCount)
        {
            if (dataSource == null || string.IsNullOrEmpty(BackupDirectory) || connections == null)
            {
                return;
            }

            Directory.CreateDirectory(BackupDirectory);
            var file = Path.Combine(BackupDirectory, dataSource.ID + ".xml");
            File.WriteAllText(file, SerializationManager.SaveObjectToString(connections.Where(c => c != null).ToArray()));
        }

        public static BackupDescriptor OnlineBackupDescriptor { get; } = new BackupDescriptor(BackupConnectionType.Online);

        public static bool IsSupported => true;

        public static bool IsExpired => !RDMOManager.OnlineBackupSubscriptionExpiration.HasValue || RDMOManager.OnlineBackupSubscriptionExpiration.Value < DateTime.Now;
    }
}
