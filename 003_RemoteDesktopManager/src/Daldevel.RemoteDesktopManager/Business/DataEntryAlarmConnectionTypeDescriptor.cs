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
            this.DataEntryType = DataEntryConnectionType.Alarm;
            this.SvgName = "DataEntryAlarm";
        }
        #endregion
    }
}
