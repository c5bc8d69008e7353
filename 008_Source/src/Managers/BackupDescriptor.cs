namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// A kind of backup of a data source's entries.
    /// </summary>
    public class BackupDescriptor
    {
        public BackupDescriptor(BackupConnectionType backupConnectionType)
        {
            BackupConnectionType = backupConnectionType;
        }

        public BackupConnectionType BackupConnectionType { get; }
    }
}
