using System;
using Daldevel.RemoteDesktopManager.Services;

namespace Daldevel.RemoteDesktopManager.Kernel
{
    /// <summary>
    /// The helper service that the core hands out through BusinessManager: the dates that a date filter covers.
    /// </summary>
    public class CoreHelperService : IHelperService
    {
        #region Methods
        public DateTime? GetEndDate(DateFilter dateFilter, DateTime customEndDate)
        {
            switch (dateFilter)
            {
                case DateFilter.CustomDateRange:
                    return customEndDate.Date.AddDays(1).AddSeconds(-1);
                default:
                    return DateTime.Now;
            }
        }

        public DateTime? GetStartDate(DateFilter dateFilter, DateTime customStartDate)
        {
            switch (dateFilter)
            {
                case DateFilter.CustomDateRange:
                    return customStartDate.Date;
                default:
                    return DateTime.Today.AddDays(-7);
            }
        }
        #endregion
    }
}
