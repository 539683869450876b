// Stand-in for StringUtils of the maker's Daldevel.Utils library, which can't be had here: the members that the code calls.
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Daldevel.Utils
{
    public static class StringUtils
    {
        #region Methods
        public static string FromSecureString(SecureString value)
        {
            if (value == null)
            {
                return null;
            }

            var pointer = Marshal.SecureStringToGlobalAllocUnicode(value);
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
