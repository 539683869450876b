using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class DataEntryWebConnectionTypeDescriptor : DataEntryConnectionTypeDescriptor
    {
        #region Constructors
        public DataEntryWebConnectionTypeDescriptor()
        {
            this.Name = "Web";
            this.DataEntryType = DataEntryConnectionType.WebBrowser;
            this.SvgName = "DataEntryWeb";
        }
        #endregion
    }
}
