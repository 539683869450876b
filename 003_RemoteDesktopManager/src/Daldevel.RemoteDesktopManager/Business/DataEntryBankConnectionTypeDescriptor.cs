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
            this.DataEntryType = DataEntryConnectionType.Bank;
            this.SvgName = "DataEntryBank";
        }
        #endregion
    }
}
