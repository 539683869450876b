using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class OpenSessionComment
    {
        #region Properties
        /// <summary>
        /// The comment that the user gave when opening the session.
        /// </summary>
        public string Message { get; set; }

        public string TicketNumber { get; set; }
        #endregion
    }
}
