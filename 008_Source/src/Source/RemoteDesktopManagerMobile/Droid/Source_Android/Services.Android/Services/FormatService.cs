/*
 * Formats sizes, dates, times and durations for display through IFormatService. Every member
 * except FormatByteToString forwards its arguments unchanged to the static FormatManager, while
 * FormatByteToString goes to Utils.StringUtils. Optional flags keep their declared defaults, so
 * omitted booleans reach the manager as false.
 */
using System;

namespace Daldevel.RemoteDesktopManager.Services
{
    public class FormatService : IFormatService
    {
        public FormatService()
        {
        }


        public string ServiceName { get { return "FormatService"; } }

        /// <summary>
        /// Calls StringUtils rather than FormatManager and always passes false as the second
        /// argument, so callers cannot set that flag. This method takes an int size, while
        /// FormatFileSize below takes a long.
        /// </summary>
        public string FormatByteToString(int size)
        {
            return Utils.StringUtils.FormatByteToString(size, false);
        }

        public string FormatDate(DateTime? dateTime, bool longDateFormat)
        {
            return RemoteDesktopManager.Managers.FormatManager.FormatDate(dateTime, longDateFormat);
        }

        public string FormatDateTime(DateTime? dateTime)
        {
            return RemoteDesktopManager.Managers.FormatManager.FormatDateTime(dateTime);
        }

        public string FormatFileSize(long bytes)
        {
            return RemoteDesktopManager.Managers.FormatManager.FormatFileSize(bytes);
        }

        public string FormatTime(DateTime? dateTime, bool longDateFormat)
        {
            return RemoteDesktopManager.Managers.FormatManager.FormatTime(dateTime, longDateFormat);
        }

        /// <summary>
        /// There are two FormatTimeSpan overloads: one takes a TimeSpan and the other a count of
        /// seconds such as 90. Both return the manager's text.
        /// </summary>
        public string FormatTimeSpan(TimeSpan timeSpan)
        {
            return RemoteDesktopManager.Managers.FormatManager.FormatTimeSpan(timeSpan);
        }

        public string FormatTimeSpan(int seconds)
        {
            return RemoteDesktopManager.Managers.FormatManager.FormatTimeSpan(seconds);
        }

        public string GetDateFormat(bool longDateFormat = false)
        {
            return RemoteDesktopManager.Managers.FormatManager.GetDateFormat(longDateFormat);
        }

        public string GetDateTimeFormat(bool longDateFormat = false, bool longTimeFormat = false)
        {
            return RemoteDesktopManager.Managers.FormatManager.GetDateTimeFormat(longDateFormat, longTimeFormat);
        }

        public string GetDurationText(DateTime? startDateTime, DateTime? endDateTime)
        {
            return RemoteDesktopManager.Managers.FormatManager.GetDurationText(startDateTime, endDateTime);
        }

        public string GetRemaining(DateTime endDate, bool longDesc = false)
        {
            return RemoteDesktopManager.Managers.FormatManager.GetRemaining(endDate, longDesc);
        }
    }
}
