// Stand-in for Daldevel.Protocols: the SSH algorithms (ciphers, host keys, key exchanges, MACs) that a terminal entry allows, each enabled or not.
using System;
using System.Linq;

namespace Daldevel.Protocols
{
    public class SshAlgorithms
    {
        #region Fields
        private readonly Item[] ciphers =
        {
            new Item("chacha20-poly1305@openssh.com"),
            new Item("aes128-gcm@openssh.com"),
            new Item("aes256-gcm@openssh.com"),
            new Item("aes128-ctr"),
            new Item("aes192-ctr"),
            new Item("aes256-ctr"),
            new Item("aes128-cbc"),
            new Item("aes192-cbc"),
            new Item("aes256-cbc"),
            new Item("3des-cbc", false)
        };

        private readonly Item[] hostKeys =
        {
            new Item("ssh-ed25519"),
            new Item("ecdsa-sha2-nistp256"),
            new Item("ecdsa-sha2-nistp384"),
            new Item("ecdsa-sha2-nistp521"),
            new Item("rsa-sha2-512"),
            new Item("rsa-sha2-256"),
            new Item("ssh-rsa"),
            new Item("ssh-dss", false)
        };

        private readonly Item[] kexes =
        {
            new Item("curve25519-sha256"),
            new Item("curve25519-sha256@libssh.org"),
            new Item("ecdh-sha2-nistp256"),
            new Item("ecdh-sha2-nistp384"),
            new Item("ecdh-sha2-nistp521"),
            new Item("diffie-hellman-group-exchange-sha256"),
            new Item("diffie-hellman-group16-sha512"),
            new Item("diffie-hellman-group14-sha256"),
            new Item("diffie-hellman-group14-sha1"),
            new Item("diffie-hellman-group1-sha1", false)
        };

        private readonly Item[] macs =
        {
            new Item("hmac-sha2-256-etm@openssh.com"),
            new Item("hmac-sha2-512-etm@openssh.com"),
            new Item("hmac-sha2-256"),
            new Item("hmac-sha2-512"),
            new Item("hmac-sha1"),
            new Item("hmac-md5", false)
        };
        #endregion

        #region Methods
        public Item[] GetCipherList() => this.ciphers;

        public Item[] GetHostKeyList() => this.hostKeys;

        public Item[] GetKexList() => this.kexes;

        public Item[] GetMacList() => this.macs;

        public void SetCipherEnable(string sshName, bool enabled) => SetEnable(this.ciphers, sshName, enabled);

        public void SetHostKeyEnable(string sshName, bool enabled) => SetEnable(this.hostKeys, sshName, enabled);

        public void SetKexEnable(string sshName, bool enabled) => SetEnable(this.kexes, sshName, enabled);

        public void SetMacEnable(string sshName, bool enabled) => SetEnable(this.macs, sshName, enabled);

        private static void SetEnable(Item[] items, string sshName, bool enabled)
        {
            Item item = items.FirstOrDefault(i => string.Equals(i.SshName, sshName, StringComparison.Ordinal));
            if (item != null)
            {
                item.IsEnabled = enabled;
            }
        }
        #endregion

        #region Nested type: Item
        public class Item
        {
            public Item(string sshName, bool isEnabled = true)
            {
                this.SshName = sshName;
                this.DisplayName = sshName;
                this.IsEnabled = isEnabled;
            }

            public string DisplayName { get; }

            public bool IsEnabled { get; set; }

            public string SshName { get; }
        }
        #endregion
    }
}
