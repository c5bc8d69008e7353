/*
 * Implements IBackupService by reading the expiry and support flags from BackupManager on each
 * access, with the service name taken from localized resources.
 */
namespace Daldevel.RemoteDesktopManager.Services
{
    using Daldevel.RemoteDesktopManager.Managers;
    using Daldevel.RemoteDesktopManager.Properties;

    public class BackupService : IBackupService
    {
        public bool IsExpired
        {
            get { return BackupManager.IsExpired; }
        }

        public bool IsSupported
        {
            get { return BackupManager.IsSupported; }
        }

        public string ServiceName
        {
            get { return Resources.Strings.CurrentApplication_Backup; }
        }
    }
}
