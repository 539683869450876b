using System;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Dates and times as the windows show them: in the user's culture, empty when there is none.
    /// </summary>
    public static class DateTimeExtensions
    {
        #region Methods
        public static string ToText(this DateTime? dateTime)
        {
            return dateTime.HasValue ? dateTime.Value.ToString("G") : string.Empty;
        }
        #endregion
    }
}
