using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The terminal (SSH, Telnet) settings of an entry.
    /// </summary>
    [Serializable]
    public class TerminalConnection
    {
        public string Domain { get; set; }

        public string Host { get; set; }

        public int HostPort { get; set; }

        public string Password { get; set; }

        public PortForward[] PortForwards { get; set; }

        public string PrivateKeyData { get; set; }

        public string PrivateKeyFileName { get; set; }

        public string PrivateKeyPassPhrase { get; set; }

        public bool PrivateKeyPromptForPassPhrase { get; set; }

        public PrivateKeyType PrivateKeyType { get; set; }

        public bool SilentMode { get; set; }

        public string Username { get; set; }

        public TerminalConnection Clone()
        {
            var serializer = new System.Xml.Serialization.XmlSerializer(typeof(TerminalConnection));
            using (var stream = new System.IO.MemoryStream())
            {
                serializer.Serialize(stream, this);
                stream.Position = 0;
                return (TerminalConnection)serializer.Deserialize(stream);
            }
        }
    }
}
