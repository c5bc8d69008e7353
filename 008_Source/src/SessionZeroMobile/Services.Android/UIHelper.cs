/*
 * Formatting helpers for the UI. Date and time patterns come from the culture the localization
 * manager recorded, or from the thread's UI culture when none was recorded. Durations are rendered
 * as localized text, and a displayed file size can be turned back into a byte count. Every method
 * is static and keeps no state; unit labels come from UIResources.
 */
using System;
using Android.Content;
using Android.Provider;
using System.Threading;
using System.Globalization;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Services
{
    public static class UIHelper
    {
        public static string GetDateFormat(bool longDateFormat = false)
        {
            // OriginalCultureInfo is preferred so patterns follow the culture the localization
            // manager kept; CurrentUICulture is used only when it is null. The two methods below
            // make the same choice.
            var dtfi = LocalizationManager.OriginalCultureInfo != null
                ? LocalizationManager.OriginalCultureInfo.DateTimeFormat
                : Thread.CurrentThread.CurrentUICulture.DateTimeFormat;

            return longDateFormat ? dtfi.LongDatePattern : dtfi.ShortDatePattern;
        }

        /// <summary>
        /// The date and time patterns are joined with a space, and each flag picks the long form of
        /// its own half; for example, only longTimeFormat gives the short date plus the long time.
        /// </summary>
        public static string GetDateTimeFormat(bool longDateFormat = false, bool longTimeFormat = false)
        {
            var dtfi = LocalizationManager.OriginalCultureInfo != null
                ? LocalizationManager.OriginalCultureInfo.DateTimeFormat
                : Thread.CurrentThread.CurrentUICulture.DateTimeFormat;

            if (longDateFormat && longTimeFormat)
                return dtfi.LongDatePattern + " " + dtfi.LongTimePattern;
            else if (longDateFormat)
                return dtfi.LongDatePattern + " " + dtfi.ShortTimePattern;
            else if (longTimeFormat)
                return dtfi.ShortDatePattern + " " + dtfi.LongTimePattern;

            return dtfi.ShortDatePattern + " " + dtfi.ShortTimePattern;
        }

        /// <summary>
        /// When the flag is true the long time pattern is returned, otherwise the short one.
        /// </summary>
        public static string GetTimeFormat(bool longDateFormat = false)
        {
            var dtfi = LocalizationManager.OriginalCultureInfo != null
                ? LocalizationManager.OriginalCultureInfo.DateTimeFormat
                : Thread.CurrentThread.CurrentUICulture.DateTimeFormat;

            return longDateFormat ? dtfi.LongTimePattern : dtfi.ShortTimePattern;
        }

        /// <summary>
        /// The cast to int drops fractions of a second before formatting.
        /// </summary>
        public static string FormatTimeSpan(TimeSpan timeSpan)
        {
            return FormatTimeSpan((int)timeSpan.TotalSeconds);
        }

        /// <summary>
        /// Whole days, hours and minutes are peeled off in turn and subtracted from seconds, and
        /// only non-zero units are emitted, each with its label and a trailing space. For example,
        /// 90061 gives 1 day (leaving 3661), 1 hour (leaving 61), 1 minute and 1 second. Zero or
        /// negative input yields an empty string.
        /// </summary>
        public static string FormatTimeSpan(int seconds)
        {
            var totalDays = string.Empty;
            var totalHours = string.Empty;
            var totalMinutes = string.Empty;
            var totalSeconds = string.Empty;

            // fullMinutes actually holds whole hours (90061 gives 25), and dividing by 24 gives
            // whole days (1).
            var fullMinutes = seconds / 60 / 60;
            int totalDayTemp = fullMinutes / 24;
            // The greater-than-one and greater-than-zero branches run identical code, so counts of
            // one and above share the same label; the hour and minute steps below do the same.
            if (totalDayTemp > 1)
            {
                totalDays = totalDayTemp + " " + UIResources.lblDayLowercase + " ";
                seconds -= (totalDayTemp * 60 * 60 * 24);
            }
            else if (totalDayTemp > 0)
            {
                totalDays = totalDayTemp + " " + UIResources.lblDayLowercase + " ";
                seconds -= (totalDayTemp * 60 * 60 * 24);
            }
            
            var totalHoursTemp = (seconds / 3600);
            if (totalHoursTemp > 1)
            {
                totalHours = totalHoursTemp + " " + UIResources.lblHourLowercase + " ";
                seconds -= (totalHoursTemp * 60 * 60);
            }
            else if (totalHoursTemp > 0)
            {
                totalHours = totalHoursTemp + " " + UIResources.lblHourLowercase + " ";
                seconds -= (totalHoursTemp * 60 * 60);
            }
            
            var totalMinTemp = (seconds / 60);
            if (totalMinTemp > 1)
            {
                totalMinutes = totalMinTemp + " " + UIResources.lblMinLowercase + " ";
                seconds -= (totalMinTemp * 60);
            }
            else if (totalMinTemp > 0)
            {
                totalMinutes = totalMinTemp + " " + UIResources.lblMinLowercase + " ";
                seconds -= (totalMinTemp * 60);
            }

            // Leftover seconds appear only when positive; TrimEnd then removes the trailing space
            // left by the last unit written.
            if (seconds == 1)
                totalSeconds = "1 " + UIResources.lblSecLowercase;
            else if (seconds > 0)
                totalSeconds = seconds + " " + UIResources.lblSecLowercase;

            return (totalDays + totalHours + totalMinutes + totalSeconds).TrimEnd();
        }

        /// <summary>
        /// Expects a number, then a space, then a unit suffix at the end of the string, in English
        /// or localized form; anything else returns 0. For example, "1.5 MB" parses 1.5 and returns
        /// 1572864.
        /// </summary>
        public static long GetFileSizeFromDisplay(string str)
        {
            // When more than one suffix matches, the tests below check GB, MB, KB and then bytes,
            // and the first match wins.
            var isGB = str.EndsWith("GB") || str.EndsWith(UIResources.lblGB);
            var isMB = str.EndsWith("MB") || str.EndsWith(UIResources.lblMB);
            var isKB = str.EndsWith("KB") || str.EndsWith(UIResources.lblKB);
            var isBytes = str.EndsWith("bytes") || str.EndsWith(UIResources.lblBytes);

            if (!isGB && !isMB && !isKB && !isBytes)
                return 0;

            // Without a space the number cannot be split from the unit, so 0 is returned;
            // otherwise everything from the last space on is removed.
            var spaceIndex = str.LastIndexOf(' ');
            if (spaceIndex < 0)
                return 0;

            str = str.Remove(spaceIndex);

            float val;
            // The current culture is tried first, so "1,5" parses as 1.5 where a comma is the
            // decimal separator. The invariant culture is tried next, and 0 is returned if both
            // fail.
            try
            {
                val = float.Parse(str, NumberStyles.Number, CultureInfo.CurrentCulture);
            }
            catch
            {
                try
                {
                    val = float.Parse(str, NumberStyles.Number, CultureInfo.InvariantCulture);
                }
                catch
                {
                    return 0;
                }
            }

            // Units are binary multiples of 1024; the product is computed in float and truncated
            // by the cast, so large values lose precision.
            if (isGB)
                return (long)(val * 1024 * 1024 * 1024);
            else if (isMB)
                return (long)(val * 1024 * 1024);
            else if (isKB)
                return (long)(val * 1024);
            else
                return (long)val;
        }
    }
}
