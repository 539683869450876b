using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// An alarm code of an alarm data entry: the employee it belongs to and the code.
    /// </summary>
    [Serializable]
    public class DataEntryAlarmValue
    {
        public string AlarmCode { get; set; }

        public string Employee { get; set; }

        public string EmployeeCode { get; set; }

        public bool IsProtected { get; set; }

        public string Note { get; set; }
    }
}
