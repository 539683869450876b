using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A documentation page of an entry.
    /// </summary>
    [Serializable]
    public class ConnectionHandbookPage
    {
        public string ConnectionID { get; set; }

        public string Data { get; set; }

        public string ID { get; set; } = Guid.NewGuid().ToString();

        public string Name { get; set; }
    }
}
