using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class DataEntryAlarmConnectionTypeDescriptor : DataEntryConnectionTypeDescriptor
    {
        #region Constructors
        public DataEntryAlarmConnectionTypeDescriptor()
        {
            this.Name = "Alarm";
            this.ConnectionType = ConnectionType.DataEntry;
            this.SvgName = "DataEntryAlarm";
        }
        #endregion
    }
}
