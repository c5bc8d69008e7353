using System;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Whether entries may be opened at a given time: the entry's own rule first, else the data source's.
    /// </summary>
    public static class TimeBasedConnectionUsageManager
    {
        public static bool HasAccess(TimeBasedUsageSettings connectionSettings, TimeBasedUsageSettings dataSourceSettings, DateTime utcNow, bool isOffline)
        {
            var settings = connectionSettings != null && connectionSettings.Enabled ? connectionSettings : dataSourceSettings;
            if (settings == null || !settings.Enabled)
            {
                return true;
            }

            return Array.IndexOf(settings.Days, utcNow.DayOfWeek) >= 0 && utcNow.TimeOfDay >= settings.Start && utcNow.TimeOfDay < settings.End;
        }
    }
}
