/*
 * Holds four XML-serialized encryption settings: three byte arrays and one flag. Each declares a
 * null or false default, and the serializer comes from the pregenerated assembly named in the
 * attribute.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business.Options
{

    [Serializable()]
    [XmlSerializerAssemblyAttribute("RemoteDesktopManager.Core.XmlSerializers")]
    public class OptionEncryption
    {
        [DefaultValue(null)]
        public byte[] BiometricEncryptedLocalKey { get; set; }

        [DefaultValue(null)]
        public byte[] Hash { get; set; }

        [DefaultValue(false)]
        public bool IsEncryptedByLock { get; set; }

        [DefaultValue(null)]
        public byte[] LocalKeyStored { get; set; }

    }
}
