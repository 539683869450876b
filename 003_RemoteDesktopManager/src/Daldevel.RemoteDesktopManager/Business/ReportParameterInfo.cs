/*
 * Empty parameter object passed from Configure into GetData and Generate; a non-null instance lets
 * Execute continue.
 */
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class ReportParameterInfo
    {
        #region Constructors

        public ReportParameterInfo()
        {
        }

        #endregion
    }
}
