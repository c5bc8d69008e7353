using System;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IFormatService : IService
    {
        string FormatByteToString(int size);

        string FormatDate(DateTime? dateTime, bool longDateFormat);

        string FormatDateTime(DateTime? dateTime);

        string FormatFileSize(long bytes);

        string FormatTime(DateTime? dateTime, bool longDateFormat);

        string FormatTimeSpan(TimeSpan timeSpan);

        string FormatTimeSpan(int seconds);

        string GetDateFormat(bool longDateFormat = false);

        string GetDateTimeFormat(bool longDateFormat = false, bool longTimeFormat = false);

        string GetDurationText(DateTime? startDateTime, DateTime? endDateTime);

        string GetRemaining(DateTime endDate, bool longDesc = false);
    }
}
