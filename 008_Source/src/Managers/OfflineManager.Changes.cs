using System.Collections.Generic;
using System.IO;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The offline copy's file and the changes made offline, as the entry manager reads them.
    /// </summary>
    public static partial class OfflineManager
    {
        private static readonly List<OfflineChange> offlineChanges = new List<OfflineChange>();

        public static string GetDataSourceFile(BaseConnectionDataSource dataSource)
        {
            return Path.Combine(FileManager.GetDataSourcesDirectory(), dataSource.ID + ".offline");
        }

        public static List<OfflineChange> RefreshOfflineChanges(BaseConnectionDataSource dataSource)
        {
            return new List<OfflineChange>(offlineChanges);
        }

        public static void DoOfflineChanges(List<OfflineChange> changes, bool resolveConflicts)
        {
            offlineChanges.RemoveAll(changes.Contains);
        }
    }
}
