/*
 * Holds one dashboard warning: its id and message, optional action buttons, an untyped tag object
 * and a flag that disables hiding the warning.
 */
using Daldevel.RemoteDesktopManager.CommonSourceCode.DaldevelUtils.Helpers;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class DashboardWarning
    {
        public ActionButton[] ActionButtons { get; set; }
        public bool DisableHideWarning { get; set; }
        public string Id { get; set; }
        public string Message { get; set; }
        public object Tag { get; set; }

    }
}
