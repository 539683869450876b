using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The Active Directory console settings of an entry.
    /// </summary>
    [Serializable]
    public class ActiveDirectoryConsoleConnection
    {
        public string Domain { get; set; }

        public string Host { get; set; }

        public string Password { get; set; }

        public string UserName { get; set; }
    }
}
