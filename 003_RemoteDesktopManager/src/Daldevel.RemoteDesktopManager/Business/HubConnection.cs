using System;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The Hub keys of an entry: the keys of its sensitive values and of its passwords, clear while in memory and encrypted with the company key to be kept.
    /// </summary>
    [Serializable]
    public class HubConnection
    {
        #region Properties
        public string EncryptedPasswordKey { get; set; }

        public string EncryptedSensitiveKey { get; set; }

        [XmlIgnore]
        [JsonIgnore]
        public byte[] PasswordKey { get; set; }

        [XmlIgnore]
        [JsonIgnore]
        public byte[] SensitiveKey { get; set; }
        #endregion
    }
}
