/*
 * Date and time helpers: local/UTC conversion, day, month and interval boundaries, Unix
 * timestamps, and human-readable durations and ordinal dates. The month helpers build on
 * GetStartOfMonth. The formatting methods round negative spans to their absolute value.
 * UseTwentyFourHoursFormat temporarily swaps the thread culture and restores it in a finally
 * block.
 */
using System;
using System.Globalization;
using System.Text;
using System.Threading;

namespace Daldevel.Utils
{
	public static class DateUtils
	{
		/// <summary>
		/// SpecifyKind relabels the value as Local regardless of its original Kind, so
		/// ToUniversalTime always converts from the machine's local zone.
		/// </summary>
		public static DateTime? ConvertLocalTimeToUtc(DateTime? date)
		{
			if (!date.HasValue)
			{
				return null;
			}

			return DateTime.SpecifyKind(date.Value, DateTimeKind.Local).ToUniversalTime();
		}

		/// <summary>
		/// Relabels the value as UTC before converting, so any incoming Kind is treated as UTC.
		/// </summary>
		public static DateTime? ConvertUtcToLocalTime(DateTime? date)
		{
			if (!date.HasValue)
			{
				return null;
			}

			return DateTime.SpecifyKind(date.Value, DateTimeKind.Utc).ToLocalTime();
		}

		/// <summary>
		/// Uses the absolute value rounded half away from zero, so -1.5 ms formats as "2ms".
		/// </summary>
		public static string FormatMilliseconds(TimeSpan timeSpan)
		{
			return Convert.ToInt32(Math.Round(Math.Abs(timeSpan.TotalMilliseconds), MidpointRounding.AwayFromZero)).ToString(CultureInfo.InvariantCulture) + "ms";
		}

		/// <summary>
		/// 11, 12 and 13 fall to the default and get "th", as do all other days not listed.
		/// </summary>
		public static string GetDaySuffix(int day)
		{
			switch (day)
			{
				case 1:
				case 21:
				case 31:
					return "st";
				case 2:
				case 22:
					return "nd";
				case 3:
				case 23:
					return "rd";
				default:
					return "th";
			}
		}

		/// <summary>
		/// The result is 23:59:59 with no fractional second, so times later within that last second
		/// fall after it.
		/// </summary>
		public static DateTime GetEndOfDay(DateTime dateTime)
		{
			return dateTime.Date.Add(new TimeSpan(0, 23, 59, 59));
		}

		/// <summary>
		/// One minute before the start of the given month, which is 23:59 on the last day of the
		/// previous month.
		/// </summary>
		public static DateTime GetEndOfLastMonth(DateTime dateTime)
		{
			return DateUtils.GetStartOfMonth(dateTime).AddMinutes(-1);
		}

		/// <summary>
		/// The span is made absolute and rounded to whole seconds first, and units that are zero
		/// are omitted. The plural unit is used only for counts above 1. For example, 90.6 seconds
		/// rounds to 91 and gives "1 minute 31 seconds". A zero span still prints "0" with the
		/// singular second unit, because the seconds part is forced when nothing else was written.
		/// </summary>
		public static string FormatDaysHoursMinutesSeconds(TimeSpan timeSpan, string daysUnit, string dayUnit, string hoursUnit, string hourUnit, string minutesUnit, string minuteUnit, string secondsUnit, string secondUnit)
		{
            StringBuilder stringBuilder = new StringBuilder(30);

            timeSpan = TimeSpan.FromSeconds(Math.Round(Math.Abs(timeSpan.TotalSeconds), MidpointRounding.AwayFromZero));

            int days = timeSpan.Days;

            if (days > 0)
            {
                stringBuilder.Append(days);
                stringBuilder.Append(' ');
                stringBuilder.Append((days > 1 ? daysUnit : dayUnit));
                stringBuilder.Append(' ');
            }

            int hours = timeSpan.Hours;

            if (hours > 0)
            {
                stringBuilder.Append(hours);
                stringBuilder.Append(' ');
                stringBuilder.Append((hours > 1 ? hoursUnit : hourUnit));
                stringBuilder.Append(' ');
            }

            int minutes = timeSpan.Minutes;

            if (minutes > 0)
            {
                stringBuilder.Append(minutes);
                stringBuilder.Append(' ');
                stringBuilder.Append((minutes > 1 ? minutesUnit : minuteUnit));
                stringBuilder.Append(' ');
            }

            int seconds = timeSpan.Seconds;

            if ((seconds > 0) || (stringBuilder.Length == 0))
            {
                stringBuilder.Append(seconds);
                stringBuilder.Append(' ');
                stringBuilder.Append((seconds > 1 ? secondsUnit : secondUnit));
            }

            // Trimming removes the space left after the last written unit.
            return stringBuilder.ToString().TrimEnd();
		}

		/// <summary>
		/// First of the next month minus one minute, which is 23:59 on the month's last day.
		/// </summary>
		public static DateTime GetEndOfMonth(DateTime dateTime)
		{
			DateTime monthStart = new DateTime(dateTime.Year, dateTime.Month, 1);

			monthStart = monthStart.AddMonths(1);

			return monthStart.AddMinutes(-1);
		}

		public static DateTime GetStartOfDay(DateTime dateTime)
		{
			return dateTime.Date;
		}

		/// <summary>
		/// AddMonths handles the year boundary, so January yields December of the previous year.
		/// </summary>
		public static DateTime GetStartOfLastMonth(DateTime dateTime)
		{
			return new DateTime(dateTime.Year, dateTime.Month, 1).AddMonths(-1);
		}

		public static DateTime GetStartOfMonth(DateTime dateTime)
		{
			return new DateTime(dateTime.Year, dateTime.Month, 1);
		}

        /// <summary>
        /// The subtraction ignores DateTimeKind, so the argument must already be in UTC. Math.Round
        /// here rounds half to even.
        /// </summary>
        public static long GetUnixTimestamp(DateTime utcDate)
        {
            // Return seconds elapsed since Unix epoch (January 1, 1970)
            return Convert.ToInt64(Math.Round((utcDate - new DateTime(1970, 1, 1, 0, 0, 0)).TotalSeconds));
        }

        public static long GetUnixTimestampNow()
        {
            return GetUnixTimestamp(DateTime.UtcNow);
        }

        public static bool IsBetween(DateTime minInterval, DateTime maxInterval, DateTime value)
        {
            return IsBetween(minInterval, maxInterval, value, false);
        }

		/// <summary>
		/// The interval is exclusive on both ends unless includeMinMax is true.
		/// </summary>
		public static bool IsBetween(DateTime minInterval, DateTime maxInterval, DateTime value, bool includeMinMax)
		{
			if (includeMinMax)
			{
				return (value >= minInterval && value <= maxInterval);
			}
			else
			{
				return (value > minInterval && value < maxInterval);
			}
		}

        /// <summary>
        /// The fraction of a second is dropped rather than rounded, and the result has
        /// DateTimeKind.Unspecified.
        /// </summary>
        public static DateTime RoundToSeconds(DateTime dt)
        {
            return new DateTime(dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second);
        }

		/// <summary>
		/// Day and month names come from the current culture, producing a form like "Monday the 3rd
		/// of March, yyyy".
		/// </summary>
		public static string ToStringWithDaySuffix(DateTime dateTime)
		{
			string before = dateTime.ToString("dddd 'the'"); 
			string dayOrdinal = dateTime.Day + GetDaySuffix(dateTime.Day); 
			string after = dateTime.ToString("'of' MMMM, yyyy"); 
			return before + " " + dayOrdinal + " " + after;
		}
		
		public static bool UseTwentyFourHoursFormat()
		{
			return UseTwentyFourHoursFormat(null);
		}

		/// <summary>
		/// Formats 23:00 today as a long time string under the given culture, or the current
		/// culture when null. A leading "23" means a 24-hour clock. The finally block restores the
		/// original thread culture even if formatting throws.
		/// </summary>
		public static bool UseTwentyFourHoursFormat(CultureInfo cultureInfo)
		{
			CultureInfo oldCulture = Thread.CurrentThread.CurrentCulture;

			try
			{
				if (cultureInfo != null)
				{
					Thread.CurrentThread.CurrentCulture = cultureInfo;
				}

				DateTime date = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 23, 0, 0, 0);
				return date.ToLongTimeString().StartsWith("23");
			}
			finally
			{
				Thread.CurrentThread.CurrentCulture = oldCulture;
			}
		}
	}
}
