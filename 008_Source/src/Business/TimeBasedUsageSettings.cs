using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The days and hours (UTC) in which entries may be opened.
    /// </summary>
    public class TimeBasedUsageSettings
    {
        public bool Enabled { get; set; }

        public DayOfWeek[] Days { get; set; } = new DayOfWeek[0];

        public TimeSpan Start { get; set; }

        public TimeSpan End { get; set; } = TimeSpan.FromDays(1);
    }
}
