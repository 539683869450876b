using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A vault that a user or a role has access to.
    /// </summary>
    [Serializable]
    public class Repository
    {
        public Guid ID { get; set; }

        public string Name { get; set; }
    }
}
