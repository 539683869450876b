/*
 * Base for log-based reports. GetLogs queries the data source's log with a filter inside a debug
 * timing scope and keeps only the entries the current user may see. If the query throws, it logs
 * the exception and returns null.
 */
#region Imports

using System;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;

#endregion

namespace Daldevel.RemoteDesktopManager.Business
{
    public abstract class LogReportDescriptor : ReportDescriptor
    {
        protected SortableBindingList<ConnectionLogEntity> GetLogs(LogFilter filter)
        {
            try
            {
                using (DebugStopwatchManager.Create("Global.GetLog"))
                {
                    return new SortableBindingList<ConnectionLogEntity>(new SortableBindingList<ConnectionLogEntity>(ConnectionManager.DataSource.Log.GetLog(filter)).Where(HasAccess).ToArray());
                }
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex);
            }

            return null;
        }

        protected bool HasAccess(ConnectionLogEntity dataRow)
        {
            // Administrators see every entry; other users see only entries whose connection the
            // current data source engine can find by its ID.
            if (SecurityManager.IsAdministrator)
            {
                return true;
            }

            var value = dataRow.ConnectionID.ToString();
            // An empty connection ID cannot be looked up, so the entry is hidden.
            if (string.IsNullOrEmpty(value))
            {
                return false;
            }

            return EngineCurrencyManager.DataSourceEngine.FindConnection(value) != null;
        }
    }
}
