using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The outcome of an action on one entry of a batch.
    /// </summary>
    public class BatchActionResult
    {
        public Guid ConnectionId { get; set; }

        public string Message { get; set; }

        public BatchActionResultStatus Status { get; set; }
    }
}
