/*
 * Turns raw sizes, dates, times and durations into display text, and parses size text back into
 * bytes. Units and words come from the UIResources labels. Date and time patterns come from
 * LocalizationManager.OriginalCultureInfo when it is set, otherwise from the thread's UI culture;
 * GetDateFormat and GetTimeFormat make that choice for the date and time formatters. The age and
 * remaining-time methods share one year/month counting scheme, read from DateTime.Now. The class
 * holds no state of its own.
 */
using Daldevel.RemoteDesktopManager.Properties;
using System;

using System.Collections.Generic;

using Daldevel.Utils;
using System.Globalization;
using System.Threading;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public  static class FormatManager
    {
        /// <summary>
        /// Picks the largest 1024-based unit that the size reaches, with a strict "&lt;" bound, so
        /// 1024 already shows as "1.00" KB. Numbers always use the invariant culture, so the
        /// decimal mark is always a dot. Example: 1536 gives 1536 / 1024.0 = 1.5, shown as "1.50"
        /// with the KB label. Negative sizes fall into the bytes branch.
        /// </summary>
        public static string FormatByteToString(long size, bool emptyZero = false)
        {
            // With emptyZero set, a zero size gives an empty string instead of "0 Bytes".
            if (emptyZero)
            {
                if (size == 0)
                {
                    return string.Empty;
                }
            }

            if (size < 1024)
            {
                return (size == 0 ? "0" : size.ToString(CultureInfo.InvariantCulture)) + " " + UIResources.lblBytes;
            }
            else if (size < 1024 * 1024)
            {
                var var = (size / 1024.0).ToString("0.00", CultureInfo.InvariantCulture);
                return var + " " + UIResources.lblKB;
            }
            else if (size < 1024 * 1024 * 1024L)
            {
                var var = (size / (1024.0 * 1024)).ToString("0.00", CultureInfo.InvariantCulture);
                return var + " " + UIResources.lblMB;
            }
            else
            {
                var var = (size / (1024.0 * 1024 * 1024)).ToString("0.00", CultureInfo.InvariantCulture);
                return var + " " + UIResources.lblGB;
            }
        }

        /// <summary>
        /// Returns empty for null. The pattern comes from GetDateFormat, but ToString(pattern)
        /// formats with the current culture, so separators in the output follow that culture.
        /// </summary>
        public static string FormatDate( DateTime? dateTime, bool longDateFormat = false)
        {
            if (dateTime == null) return string.Empty;
            return dateTime.Value.ToString(GetDateFormat(longDateFormat));
        }

        /// <summary>
        /// Only literal '/' characters in the formatted text become '_'. Other date separators stay
        /// as they are. A null date gives an empty string.
        /// </summary>
        public static string FormatDateForFile(DateTime? dateTime)
        {
            return FormatDate(dateTime).Replace("/", "_");
        }

        /// <summary>
        /// The date part follows the GetDateFormat culture choice. The time part uses
        /// ToShortTimeString, which follows the current culture.
        /// </summary>
        public static string FormatDateTime(DateTime? dateTime)
        {
            if (dateTime == null) return string.Empty;
            return dateTime.Value.ToString(GetDateFormat()) + " " + dateTime.Value.ToShortTimeString();
        }

        /// <summary>
        /// Unlike FormatByteToString, the bounds are strict "&gt;", so exactly 1024 stays "1024"
        /// bytes. Values are float and are formatted with the current culture, so the decimal mark
        /// can be a comma. Zero uses the singular lblByte label. Example: 3,145,728 is above
        /// 1024*1024, so 3145728 / 1048576 = 3, shown as "3.00" with the MB label.
        /// </summary>
        public static string FormatFileSize(long bytes)
        {
            if (bytes == 0)
            {
                return "0" + " " + UIResources.lblByte;
            }

            if (bytes > 1024 * 1024 * 1024)
            {
                var value = (bytes / (1024f * 1024 * 1024)).ToString("0.00");
                return value + " " + UIResources.lblGB;
            }
            else if (bytes > 1024 * 1024)
            {
                var value = (bytes / (1024f * 1024)).ToString("0.00");
                return value + " " + UIResources.lblMB;
            }
            else if (bytes > 1024)
            {
                var value = (bytes / 1024f).ToString("0.00");
                return value + " " + UIResources.lblKB;
            }
            else
            {
                return bytes + " " + UIResources.lblBytes;
            }
        }

        /// <summary>
        /// Despite its name, longDateFormat chooses between the long and short time pattern.
        /// </summary>
        public static string FormatTime(DateTime? dateTime, bool longDateFormat = false)
        {
            if (dateTime == null) return string.Empty;
            return dateTime.Value.ToString(GetTimeFormat(longDateFormat));
        }

        /// <summary>
        /// Passes plural/singular pairs for days, hours, minutes and seconds so that DateUtils can
        /// pick each word.
        /// </summary>
        public static string FormatTimeSpan(TimeSpan timeSpan)
        {
            return DateUtils.FormatDaysHoursMinutesSeconds(timeSpan, UIResources.lblDaysLowercase, UIResources.lblDayLowercase,
                                                           UIResources.lblHoursLowercase, UIResources.lblHourLowercase,
                                                           UIResources.lblMinsLowercase, UIResources.lblMinLowercase,
                                                           UIResources.lblSecsLowercase, UIResources.lblSecLowercase);
        }

        public static string FormatTimeSpan(int seconds)
        {
            return FormatTimeSpan(TimeSpan.FromSeconds(seconds));
        }

        /// <summary>
        /// Gives the elapsed time since startDate: a short "years months" text, or with longDesc a
        /// full years-to-seconds breakdown. A future calendar day and the current day get fixed
        /// labels before any arithmetic.
        /// </summary>
        public static string GetAge(DateTime startDate, bool longDesc = false)
        {
            var nowDate = DateTime.Now;

            if (startDate.Date > nowDate.Date)
            {
                return UIResources.lblNotYetOccured;
            }

            if (startDate.Date == nowDate.Date)
            {
                return UIResources.lblToday;
            }

            // After the date checks startDate lies on an earlier day, so the tick difference is
            // expected to be positive. Any non-positive result gives an empty string.
            var diff = nowDate.Subtract(startDate).Ticks;
            if (diff <= 0)
            {
                return string.Empty;
            }
            // The tick count is read as a date counted from year 1, so whole years elapsed are its
            // Year minus one. Example: about 428 days lands in year 2, so Years = 1.
            var Years = new DateTime(diff).Year - 1;
            var tmpMonths = startDate.AddYears(Years);
            var Months = 0;
            // Finds how many whole months past the year anniversary have elapsed. An exact match
            // keeps i, and passing now keeps i - 1. Continuing the example, 2 months and 3 days
            // after the anniversary gives Months = 2. If no step within 12 reaches now, Months
            // stays 0.
            for (var i = 1; i <= 12; i++)
            {
                if (tmpMonths.AddMonths(i) == nowDate)
                {
                    Months = i;
                    break;
                }
                else if (tmpMonths.AddMonths(i) >= nowDate)
                {
                    Months = i - 1;
                    break;
                }
            }

            // Months reaches 12 only on an exact 12-month match. The short form then rolls it into
            // an extra year.
            if (!longDesc && Months == 12)
            {
                Years++;
                Months = 0;
            }

            if (!longDesc)
            {
                if (Years == 0 && Months == 0)
                {
                    return UIResources.lblLessThanAMonth;
                }
                if (Years == 0)
                {
                    // Words are chosen with "> 1", so a count of 1 gets the singular label.
                    return string.Format("{0} {1}", Months, (Months > 1 ? UIResources.lblMonthsLowercase : UIResources.lblMonthLowercase));
                }
                if (Months == 0)
                {
                    return string.Format("{0} {1}", Years, (Years > 1 ? UIResources.lblYearsLowercase : UIResources.lblYearLowercase));
                }
                return string.Format("{0} {1} {2} {3}", Years, (Years > 1 ? UIResources.lblYearsLowercase : UIResources.lblYearLowercase), Months, (Months > 1 ? UIResources.lblMonthsLowercase : UIResources.lblMonthLowercase));
            }


            // Days run from the anniversary plus Months to now. Hours, minutes and seconds are
            // taken from now minus the anniversary. Those two spans differ only by whole days,
            // because AddMonths keeps the time of day, so their time components are equal.
            var Days = nowDate.Subtract(tmpMonths.AddMonths(Months)).Days;
            var Hours = nowDate.Subtract(tmpMonths).Hours;
            var Minutes = nowDate.Subtract(tmpMonths).Minutes;
            var Seconds = nowDate.Subtract(tmpMonths).Seconds;
            return string.Format("{0} {1} {2} {3} {4} {5} {6} {7} {8} {9} {10} {11}", Years, (Years > 1 ? UIResources.lblYearsLowercase : UIResources.lblYearLowercase), Months, (Months > 1 ? UIResources.lblMonthsLowercase : UIResources.lblMonthLowercase), Days, (Days > 1 ? UIResources.lblDaysLowercase : UIResources.lblDayLowercase), Hours, (Hours > 1 ? UIResources.lblHoursLowercase : UIResources.lblHourLowercase), Minutes, (Minutes > 1 ? UIResources.lblMinsLowercase : UIResources.lblMinLowercase), Seconds, (Seconds > 1 ? UIResources.lblSecsLowercase : UIResources.lblSecLowercase));
        }

        /// <summary>
        /// Prefers LocalizationManager.OriginalCultureInfo when it is set, otherwise the current
        /// thread's UI culture, and returns its short or long date pattern.
        /// </summary>
        public static string GetDateFormat(bool longDateFormat = false)
        {
            DateTimeFormatInfo dtfi;

            if (LocalizationManager.OriginalCultureInfo != null)
            {
                dtfi = LocalizationManager.OriginalCultureInfo.DateTimeFormat;
            }
            else
            {
                dtfi = Thread.CurrentThread.CurrentUICulture.DateTimeFormat;
            }

            if (longDateFormat)
            {
                return dtfi.LongDatePattern;
            }
            else
            {
                return dtfi.ShortDatePattern;
            }
        }

        /// <summary>
        /// Joins the date and time patterns of the same culture with a space. Each flag
        /// independently chooses long or short for its half.
        /// </summary>
        public static string GetDateTimeFormat(bool longDateFormat = false, bool longTimeFormat = false)
        {
            DateTimeFormatInfo dtfi;

            if (LocalizationManager.OriginalCultureInfo != null)
            {
                dtfi = LocalizationManager.OriginalCultureInfo.DateTimeFormat;
            }
            else
            {
                dtfi = Thread.CurrentThread.CurrentUICulture.DateTimeFormat;
            }

            if (longDateFormat && longTimeFormat)
            {
                return dtfi.LongDatePattern + " " + dtfi.LongTimePattern;
            }
            if (longDateFormat)
            {
                return dtfi.LongDatePattern + " " + dtfi.ShortTimePattern;
            }
            if (longTimeFormat)
            {
                return dtfi.ShortDatePattern + " " + dtfi.LongTimePattern;
            }
            else
            {
                return dtfi.ShortDatePattern + " " + dtfi.ShortTimePattern;
            }
        }

        /// <summary>
        /// Returns empty if either end is null. The difference is end minus start, so a start after
        /// the end passes a negative span to FormatTimeSpan.
        /// </summary>
        public static string GetDurationText(DateTime? startDateTime, DateTime? endDateTime)
        {
            if (startDateTime == null || endDateTime == null) return string.Empty;
            return FormatTimeSpan(endDateTime.GetValueOrDefault() - startDateTime.GetValueOrDefault());
        }

        /// <summary>
        /// Reverses the size formatters. It needs a recognised unit suffix, takes the number before
        /// the last space, and scales it by 1024 steps. Any unrecognised suffix, missing space or
        /// unparsable number gives 0. Example: "1.50 MB" parses to 1.5, and 1.5 * 1024 * 1024 =
        /// 1572864.
        /// </summary>
        public static long GetFileSizeFromDisplay(string str)
        {
            // Each unit accepts both a literal English token and the localized label. When several
            // match, the checks below give priority to GB, then MB, then KB.
            bool newLong = str.EndsWith("GB") || str.EndsWith(UIResources.lblGB);
            bool newMedium = str.EndsWith("MB") || str.EndsWith(UIResources.lblMB);
            bool newSmall = str.EndsWith("KB") || str.EndsWith(UIResources.lblKB);
            bool newTiny = str.EndsWith("Byte(s)") || str.EndsWith(UIResources.lblBytes);

            if (!newLong && !newMedium && !newSmall && !newTiny)
            {
                return 0;    //no suffixe found
            }

            var spaceIndex = str.LastIndexOf(' ');
            if (spaceIndex < 0)
            {
                return 0;
            }

            str = str.Remove(spaceIndex);

            float value;

            try
            {
                // Tries the current culture first, then the invariant culture. This lets both
                // localized and dot-decimal text parse.
                value = Single.Parse(str, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.CurrentCulture);
            }
            catch
            {
                try
                {
                    value = Single.Parse(str, System.Globalization.NumberStyles.Number, CultureInfo.InvariantCulture);
                }
                catch
                {
                    return 0;
                }
            }

            if (newLong)
            {
                return (long)(value * 1024 * 1024 * 1024);
            }
            else if (newMedium)
            {
                return (long)(value * 1024 * 1024);
            }
            else if (newSmall)
            {
                return (long)(value * 1024);
            }

            // The bytes case truncates any fraction when cast to long.
            return (long)value;
        }

        /// <summary>
        /// Mirrors GetAge, counting forward from now to endDate. A past day gives the overdue label
        /// and the current day gives the last-day label.
        /// </summary>
        public static string GetRemaining(DateTime endDate, bool longDesc = false)
        {
            if (DateTime.Now.Date > endDate.Date)
            {
                return UIResources.lblOverdue;
            }

            if (DateTime.Now.Date == endDate.Date)
            {
                return UIResources.lblLastDay;
            }

            var diff = endDate.Subtract(DateTime.Now).Ticks;
            if (diff <= 0)
            {
                return string.Empty;
            }
            var Years = new DateTime(diff).Year - 1;
            var tmpMonths = DateTime.Now.AddYears(Years);
            var Months = 0;
            // Unlike GetAge, this loop compares dates only, so the time of day of endDate does not
            // affect the month count.
            for (var i = 1; i <= 12; i++)
            {
                if (tmpMonths.AddMonths(i).Date == endDate.Date)
                {
                    Months = i;
                    break;
                }
                else if (tmpMonths.AddMonths(i).Date >= endDate.Date)
                {
                    Months = i - 1;
                    break;
                }
            }

            if (!longDesc && Months == 12)
            {
                Years++;
                Months = 0;
            }

            if (!longDesc)
            {
                if (Years == 0 && Months == 0)
                {
                    // Under a month, the day count is inclusive of the end day. Example: from day
                    // D at 10:00 to day D+3 at 09:00 the span holds 2 whole days, so r = 3.
                    int r = (endDate.Subtract(tmpMonths.AddMonths(Months))).Days + 1;
                    return string.Format("{0} {1}", r, (r > 1 ? UIResources.lblDaysLowercaseRemaining : UIResources.lblDayLowercaseRemaining));
                }
                if (Years == 0)
                {
                    return string.Format("{0} {1}", Months, (Months > 1 ? UIResources.lblMonthsLowercase : UIResources.lblMonthLowercase));
                }
                if (Months == 0)
                {
                    return string.Format("{0} {1}", Years, (Years > 1 ? UIResources.lblYearsLowercase : UIResources.lblYearLowercase));
                }
                return string.Format("{0} {1} {2} {3}", Years, (Years > 1 ? UIResources.lblYearsLowercase : UIResources.lblYearLowercase), Months, (Months > 1 ? UIResources.lblMonthsLowercase : UIResources.lblMonthLowercase));
            }


            // As in GetAge, days count from the month-adjusted anchor. Hours, minutes and seconds
            // come from the year anchor, and these agree because the anchors differ by whole days.
            var Days = endDate.Subtract(tmpMonths.AddMonths(Months)).Days;
            var Hours = endDate.Subtract(tmpMonths).Hours;
            var Minutes = endDate.Subtract(tmpMonths).Minutes;
            var Seconds = endDate.Subtract(tmpMonths).Seconds;
            return string.Format("{0} {1} {2} {3} {4} {5} {6} {7} {8} {9} {10} {11}", Years, (Years > 1 ? UIResources.lblYearsLowercase : UIResources.lblYearLowercase), Months, (Months > 1 ? UIResources.lblMonthsLowercase : UIResources.lblMonthLowercase), Days, (Days > 1 ? UIResources.lblDaysLowercase : UIResources.lblDayLowercase), Hours, (Hours > 1 ? UIResources.lblHoursLowercase : UIResources.lblHourLowercase), Minutes, (Minutes > 1 ? UIResources.lblMinsLowercase : UIResources.lblMinLowercase), Seconds, (Seconds > 1 ? UIResources.lblSecsLowercase : UIResources.lblSecLowercase));
        }

        /// <summary>
        /// Uses the same culture choice as GetDateFormat. Here the flag chooses the long or short
        /// time pattern.
        /// </summary>
        public static string GetTimeFormat(bool longDateFormat = false)
        {
            DateTimeFormatInfo dtfi;

            if (LocalizationManager.OriginalCultureInfo != null)
            {
                dtfi = LocalizationManager.OriginalCultureInfo.DateTimeFormat;
            }
            else
            {
                dtfi = Thread.CurrentThread.CurrentUICulture.DateTimeFormat;
            }

            if (longDateFormat)
            {
                return dtfi.LongTimePattern;
            }
            else
            {
                return dtfi.ShortTimePattern;
            }
        }
    }
}
