using System;
using Daldevel.Cryptography;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A sensitive value or password of an entry as stored: its data, encrypted or not, and the entry whose key encrypts it.
    /// </summary>
    [Serializable]
    public class SensitiveProperty
    {
        public string Data { get; set; }

        public string SourceConnectionId { get; set; }

        public string SourceRepositoryId { get; set; }

        public SensitivePropertyType Type { get; set; }

        public bool IsEncrypted()
        {
            return this.Data.ValidateHeaderFromBase64(DataType.Ciphertext);
        }
    }
}
