using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class SolroTiarkDashboardConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        #region Constructors
        public SolroTiarkDashboardConnectionTypeDescriptor()
        {
            this.Name = "SolroTiark Dashboard";
            this.ConnectionType = ConnectionType.SolroTiarkDashboard;
            this.SvgName = "SolroTiarkDashboard";
        }
        #endregion
    }
}
