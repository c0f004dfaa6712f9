using System;
using System.Globalization;

namespace NordaLix.Utils
{
    public static class DateUtils
    {
        /// <summary>
        /// Seconds since 1970-01-01 UTC.
        /// </summary>
        public static long TimeStamp()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        /// <summary>
        /// How long ago: "Just now", "1 minute ago", "3 hours ago", "2 days ago", "1 week ago",
        /// "5 months ago", "2 years ago". A date in the future counts as just now.
        /// </summary>
        public static string FormatRelative(this DateTime date)
        {
            TimeSpan ago = (date.Kind == DateTimeKind.Utc ? DateTime.UtcNow : DateTime.Now) - date;
            double days = ago.TotalDays;
            return ago.TotalMinutes < 1 ? "Just now" :
                ago.TotalHours < 1 ? Ago(ago.TotalMinutes, "minute") :
                days < 1 ? Ago(ago.TotalHours, "hour") :
                days < 7 ? Ago(days, "day") :
                days < 30 ? Ago(days / 7, "week") :
                days < 365 ? Ago(days / 30, "month") : Ago(days / 365, "year");
        }

        static string Ago(double count, string unit)
        {
            int n = (int)count;
            return n + " " + unit + (n == 1 ? "" : "s") + " ago";
        }

        /// <summary>
        /// "Mar 5, 2021".
        /// </summary>
        public static string FormatMedium(this DateTime date)
        {
            return date.ToString("MMM d, yyyy", CultureInfo.InvariantCulture);
        }
    }
}
