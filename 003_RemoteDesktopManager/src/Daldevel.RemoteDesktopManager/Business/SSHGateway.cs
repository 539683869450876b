using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// One SSH gateway that an SSH session goes through, in the order of the entry's list.
    /// </summary>
    [Serializable]
    public class SSHGateway
    {
        #region Properties
        public string Host { get; set; }

        public string ID { get; set; }

        public int Port { get; set; } = 22;
        #endregion
    }
}
