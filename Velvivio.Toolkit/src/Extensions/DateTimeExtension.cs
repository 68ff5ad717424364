using System;
using System.Globalization;

namespace Velvivio.Toolkit.Extensions
{
    /// <summary>
    /// Weeks start on Monday and are numbered by the first-four-day rule, as in the rest of the app.
    /// </summary>
    public static class DateTimeExtension
    {
        /// <summary>
        /// The UTC form the server reads, e.g. "2024-03-05T14:07:09Z". A date that is not marked
        /// UTC is taken as local time.
        /// </summary>
        public static string ToZeroUtc(this DateTime date)
            => date.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);

        /// <summary>
        /// The wall-clock value with the device's offset, whatever the date's Kind, so that
        /// DateTimeOffset.DateTime gives the same value back and comparisons with
        /// (DateTimeOffset)localDate agree.
        /// </summary>
        public static DateTimeOffset ToOffsetWithoutTimezone(this DateTime date)
            => new DateTimeOffset(DateTime.SpecifyKind(date, DateTimeKind.Unspecified));

        /// <summary>
        /// The last tick of the same day, e.g. 23:59:59.9999999.
        /// </summary>
        public static DateTime EndOfDay(this DateTime date) => date.Date.AddDays(1).AddTicks(-1);

        public static bool IsSunday(this DateTime date) => date.DayOfWeek == DayOfWeek.Sunday;

        public static bool IsSameDay(this DateTime date, DateTime otherDate) => date.Date == otherDate.Date;

        /// <summary>
        /// Both bounds are included.
        /// </summary>
        public static bool IsIncluded(this DateTime date, DateTime startDate, DateTime endDate) => startDate <= date && date <= endDate;

        public static DateTime FirstDayOfMonth(this DateTime date) => new DateTime(date.Year, date.Month, 1, 0, 0, 0, date.Kind);

        public static DateTime LastDayOfMonth(this DateTime date) => date.FirstDayOfMonth().AddMonths(1).AddDays(-1);

        /// <summary>
        /// The Monday of the date's week, at midnight.
        /// </summary>
        public static DateTime FirstDayOfWeek(this DateTime date)
        {
            var daysSinceMonday = ((int)date.DayOfWeek + 6) % 7;

            return date.Date.AddDays(-daysSinceMonday);
        }

        /// <summary>
        /// The Sunday of the date's week, at midnight.
        /// </summary>
        public static DateTime LastDayOfWeek(this DateTime date) => date.FirstDayOfWeek().AddDays(6);

        public static int GetWeekOfYear(this DateTime date)
            => CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(date, CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday);
    }
}
