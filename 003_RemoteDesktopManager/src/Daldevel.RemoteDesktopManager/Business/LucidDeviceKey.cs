using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The key of this device for the Daldevel account (Lucid): its ID and its Base64Url key.
    /// </summary>
    [Serializable]
    public class LucidDeviceKey
    {
        public string Id { get; set; }

        public string Key { get; set; }
    }
}
