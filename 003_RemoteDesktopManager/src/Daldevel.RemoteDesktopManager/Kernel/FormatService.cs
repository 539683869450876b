using System;
using System.Collections.Generic;
using System.Globalization;

namespace Daldevel.RemoteDesktopManager.Kernel
{
    /// <summary>
    /// Formats values for display.
    /// </summary>
    public static class FormatService
    {
        #region Methods
        public static string FormatFileSize(long size)
        {
            string[] units = { "B", "KB", "MB", "GB", "TB" };
            var value = (double)size;
            var unit = 0;
            while (value >= 1024 && unit < units.Length - 1)
            {
                value /= 1024;
                unit++;
            }

            return string.Format(CultureInfo.CurrentCulture, unit == 0 ? "{0:0} {1}" : "{0:0.##} {1}", value, units[unit]);
        }

        public static string FormatTimeSpan(TimeSpan timeSpan)
        {
            var parts = new List<string>();
            if (timeSpan.Days > 0)
            {
                parts.Add(timeSpan.Days == 1 ? "1 day" : $"{timeSpan.Days} days");
            }

            if (timeSpan.Hours > 0)
            {
                parts.Add(timeSpan.Hours == 1 ? "1 hour" : $"{timeSpan.Hours} hours");
            }

            if (timeSpan.Minutes > 0 || parts.Count == 0)
            {
                parts.Add(timeSpan.Minutes == 1 ? "1 minute" : $"{timeSpan.Minutes} minutes");
            }

            return string.Join(" ", parts);
        }

        /// <summary>
        /// The time gone by since the date, in years and months (and days when withDays), e.g. "2 years 3 months".
        /// </summary>
        public static string GetAge(DateTime date, bool withDays)
        {
            return FormatPeriod(date.Date, DateTime.Today, withDays);
        }

        /// <summary>
        /// The time left until the date, in years and months (and days when withDays); "Expired" once it is past.
        /// </summary>
        public static string GetRemaining(DateTime date, bool withDays)
        {
            return date.Date < DateTime.Today ? "Expired" : FormatPeriod(DateTime.Today, date.Date, withDays);
        }

        private static string FormatPeriod(DateTime from, DateTime to, bool withDays)
        {
            if (to < from)
            {
                return FormatPeriod(to, from, withDays);
            }

            int months = (to.Year - from.Year) * 12 + to.Month - from.Month;
            if (from.AddMonths(months) > to)
            {
                months--;
            }

            int days = (to - from.AddMonths(months)).Days;
            var parts = new List<string>();
            if (months >= 12)
            {
                parts.Add(months / 12 == 1 ? "1 year" : $"{months / 12} years");
            }

            if (months % 12 > 0)
            {
                parts.Add(months % 12 == 1 ? "1 month" : $"{months % 12} months");
            }

            if ((withDays || parts.Count == 0) && days > 0)
            {
                parts.Add(days == 1 ? "1 day" : $"{days} days");
            }

            return parts.Count == 0 ? "0 days" : string.Join(" ", parts);
        }
        #endregion
    }
}
