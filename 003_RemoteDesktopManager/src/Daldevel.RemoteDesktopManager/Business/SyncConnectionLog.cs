using System;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The lines that a synchronization wrote, one per entry added, updated, moved, expired or deleted.
    /// </summary>
    public class SyncConnectionLog
    {
        #region Variables
        private readonly List<string> messages = new List<string>();
        #endregion

        #region Properties
        public string Message => string.Join(Environment.NewLine, this.messages);

        public string[] Messages => this.messages.ToArray();
        #endregion

        #region Methods
        public void AddMessage(string message)
        {
            if (!string.IsNullOrEmpty(message))
            {
                this.messages.Add(message);
            }
        }
        #endregion
    }
}
