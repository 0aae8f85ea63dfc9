/*
 * Converts between Unix millisecond timestamps and local DateTime values, and derives local
 * midnight, hour and day counts through GetDateTime.
 */
using System;

namespace Swift
{
    /// <summary>
    /// Times are milliseconds since 1970-01-01 UTC; days and hours are local ones.
    /// </summary>
    public static class TimeUtil
    {
        public static long GetTime()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }

        public static long GetTime(DateTime t)
        {
            // A Local or Unspecified t is taken as local time and a Utc t as UTC, so t's Kind
            // decides the offset.
            return new DateTimeOffset(t).ToUnixTimeMilliseconds();
        }

        public static DateTime GetDateTime(long t)
        {
            return DateTimeOffset.FromUnixTimeMilliseconds(t).LocalDateTime;
        }

        public static long GetZeroTime(long t)
        {
            // This gives local midnight of the day holding t. Date keeps the Local kind, so
            // GetTime converts it back with the local offset.
            return GetTime(GetDateTime(t).Date);
        }

        public static int GetHourOfDay(long t)
        {
            return GetDateTime(t).Hour;
        }

        public static DateTime GetTodayDate()
        {
            return DateTime.Today;
        }

        public static int DaysBetweenTwoDateTime(DateTime from, DateTime to)
        {
            // Times are dropped first, so 23:59 to 00:01 the next day counts as 1 day.
            return (int)(to.Date - from.Date).TotalDays;
        }
    }
}
