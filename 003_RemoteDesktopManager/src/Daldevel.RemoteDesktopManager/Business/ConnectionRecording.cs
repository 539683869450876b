using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The session recording settings of an entry.
    /// </summary>
    [Serializable]
    public class ConnectionRecording
    {
        public SessionRecordingMode Mode { get; set; }
    }
}
