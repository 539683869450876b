// Stand-in for DateUtils of the maker's Daldevel.Utils library, which can't be had here: conversions between local time and UTC.
using System;

namespace Daldevel.Utils
{
    public static class DateUtils
    {
        public static DateTime? ConvertLocalTimeToUtc(DateTime? localTime)
        {
            if (!localTime.HasValue)
            {
                return null;
            }

            return localTime.Value.Kind == DateTimeKind.Utc ? localTime.Value : DateTime.SpecifyKind(localTime.Value, DateTimeKind.Local).ToUniversalTime();
        }

        public static DateTime? ConvertUtcToLocalTime(DateTime? utcTime)
        {
            if (!utcTime.HasValue)
            {
                return null;
            }

            return utcTime.Value.Kind == DateTimeKind.Local ? utcTime.Value : DateTime.SpecifyKind(utcTime.Value, DateTimeKind.Utc).ToLocalTime();
        }
    }
}
