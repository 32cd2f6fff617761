/*
 * Converts between Unix epoch seconds or milliseconds and DateTime, measuring from the Unix epoch
 * in UTC.
 */
using System;

namespace Lorlatro.Common.Extensions
{
    public static class DateExtensions
    {
        public static DateTime FromUnixTime(this long unixTime)
        {
            var epoch = new DateTime(1970, 1, 1,0,0,0,DateTimeKind.Utc);
            // The result has Kind Utc; e.g. 90 gives 00:01:30 on the epoch day.
            return epoch.AddSeconds(unixTime);
        }

        public static long ToUnixTime(this DateTime date)
        {
            var epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // date.Kind is not consulted, so a local time is counted as if it were UTC;
            // Convert.ToInt64 rounds fractional seconds to the nearest whole, e.g. 1.6 s gives 2.
            return Convert.ToInt64((date - epoch).TotalSeconds);
        }

        public static long ToUnixTimeMs(this DateTime date)
        {
            var epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            return Convert.ToInt64((date - epoch).TotalMilliseconds);
        }
    }
}
