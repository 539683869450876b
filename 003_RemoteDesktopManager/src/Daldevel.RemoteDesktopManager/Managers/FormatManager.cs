using System;
using Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class FormatManager
    {
        #region Methods
        public static string FormatFileSize(long size)
        {
            return FormatService.FormatFileSize(size);
        }

        public static string FormatTimeSpan(TimeSpan timeSpan)
        {
            return FormatService.FormatTimeSpan(timeSpan);
        }

        public static string GetAge(DateTime date, bool withDays)
        {
            return FormatService.GetAge(date, withDays);
        }

        public static string GetRemaining(DateTime date, bool withDays)
        {
            return FormatService.GetRemaining(date, withDays);
        }
        #endregion
    }
}
