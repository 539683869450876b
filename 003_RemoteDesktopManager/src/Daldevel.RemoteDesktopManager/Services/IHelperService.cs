using System;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IHelperService
    {
        DateTime? GetEndDate(DateFilter dateFilter, DateTime customEndDate);

        DateTime? GetStartDate(DateFilter dateFilter, DateTime customStartDate);
    }
}
