using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A licence serial assigned to a user.
    /// </summary>
    [Serializable]
    public class UserSerial
    {
        public UserSerial()
        {
        }

        public UserSerial(string serial)
        {
            this.Serial = serial;
        }

        public string Serial { get; set; }
    }
}
