// Stand-in for the maker's Daldevel.Protocols library, which can't be had here: a secret (a password or a passphrase) kept out of plain strings.
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Daldevel.Protocols
{
    public sealed class SecretString : IDisposable
    {
        #region Fields
        private readonly SecureString value;
        #endregion

        #region Constructors
        internal SecretString(string value)
        {
            this.value = new SecureString();

            foreach (char c in value ?? string.Empty)
            {
                this.value.AppendChar(c);
            }

            this.value.MakeReadOnly();
        }
        #endregion

        #region Methods
        public void Dispose()
        {
            this.value.Dispose();
        }

        internal string Reveal()
        {
            IntPtr pointer = Marshal.SecureStringToGlobalAllocUnicode(this.value);
            try
            {
                return Marshal.PtrToStringUni(pointer);
            }
            finally
            {
                Marshal.ZeroFreeGlobalAllocUnicode(pointer);
            }
        }
        #endregion
    }
}
