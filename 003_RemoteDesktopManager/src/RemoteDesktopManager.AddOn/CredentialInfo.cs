using System;

namespace RemoteDesktopManager.AddOn
{
    [Serializable]
    public class CredentialInfo
    {
        public string Description { get; set; }

        public string Domain { get; set; }

        public bool IsEmpty => string.IsNullOrEmpty(this.Domain) && string.IsNullOrEmpty(this.UserName) && string.IsNullOrEmpty(this.Password);

        public string Password { get; set; }

        public string UserName { get; set; }

        public string AssociatedEmail { get; set; }

        public bool CanUseInsecure { get; set; }

        public bool CanUsePassword { get; set; }

        public string PrivateKeyConnectionID { get; set; }

        public string PrivateKeyData { get; set; }

        public string PrivateKeyFileName { get; set; }

        public string PrivateKeyPassPhrase { get; set; }

        public bool PrivateKeyPromptForPassPhrase { get; set; }

        public Daldevel.RemoteDesktopManager.DataPrivateKeyType PrivateKeyType { get; set; }

        public string UPN { get; set; }

        public bool CanViewPassword { get; set; }

        public string OTPAccountName { get; set; }

        public string OTPApplicationName { get; set; }

        public int OTPCodeSize { get; set; }

        public string OTPHashAlgorithm { get; set; }

        public string OTPKey { get; set; }

        public int OTPTimeStep { get; set; }

        public bool IsEquals(CredentialInfo credentialInfo)
        {
            if (credentialInfo == null)
            {
                return false;
            }

            return string.Equals(this.Domain ?? string.Empty, credentialInfo.Domain ?? string.Empty, StringComparison.OrdinalIgnoreCase)
                && string.Equals(this.UserName ?? string.Empty, credentialInfo.UserName ?? string.Empty, StringComparison.OrdinalIgnoreCase)
                && string.Equals(this.Password ?? string.Empty, credentialInfo.Password ?? string.Empty, StringComparison.Ordinal);
        }
    }
}
