using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class DataEntryBankConnectionTypeDescriptor : DataEntryConnectionTypeDescriptor
    {
        #region Constructors
        public DataEntryBankConnectionTypeDescriptor()
        {
            this.Name = "Bank";
            this.ConnectionType = ConnectionType.DataEntry;
            this.SvgName = "DataEntryBank";
        }
        #endregion
    }
}
