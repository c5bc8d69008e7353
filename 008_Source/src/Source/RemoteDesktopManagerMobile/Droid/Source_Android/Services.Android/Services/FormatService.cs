using System;

namespace Daldevel.RemoteDesktopManager.Services
{
    public class FormatService : IFormatService
    {
        public FormatService()
        {
        }


        public string ServiceName { get { return "FormatService"; } }

        public string FormatByteToString(int size)
        {
            return Utils.StringUtils.FormatByteToString(size, false);
        }

        public string FormatDate(DateTime? dateTime, bool longDateFormat)
        {
            return Managers.FormatManager.FormatDate(dateTime, longDateFormat);
        }

        public string FormatDateTime(DateTime? dateTime)
        {
            return Managers.FormatManager.FormatDateTime(dateTime);
        }

        public string FormatFileSize(long bytes)
        {
            return Managers.FormatManager.FormatFileSize(bytes);
        }

        public string FormatTime(DateTime? dateTime, bool longDateFormat)
        {
            return Managers.FormatManager.FormatTime(dateTime, longDateFormat);
        }

        public string FormatTimeSpan(TimeSpan timeSpan)
        {
            return Managers.FormatManager.FormatTimeSpan(timeSpan);
        }

        public string FormatTimeSpan(int seconds)
        {
            return Managers.FormatManager.FormatTimeSpan(seconds);
        }

        public string GetDateFormat(bool longDateFormat = false)
        {
            return Managers.FormatManager.GetDateFormat(longDateFormat);
        }

        public string GetDateTimeFormat(bool longDateFormat = false, bool longTimeFormat = false)
        {
            return Managers.FormatManager.GetDateTimeFormat(longDateFormat, longTimeFormat);
        }

        public string GetDurationText(DateTime? startDateTime, DateTime? endDateTime)
        {
            return Managers.FormatManager.GetDurationText(startDateTime, endDateTime);
        }

        public string GetRemaining(DateTime endDate, bool longDesc = false)
        {
            return Managers.FormatManager.GetRemaining(endDate, longDesc);
        }
    }
}
