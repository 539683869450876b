// Stand-in for StringUtils of the maker's Daldevel.Utils library, which can't be had here: the members that the code calls.
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Daldevel.Utils
{
    public static class StringUtils
    {
        #region Properties
        public static SecureString EmptySecureString
        {
            get
            {
                var value = new SecureString();
                value.MakeReadOnly();
                return value;
            }
        }
        #endregion

        #region Methods
        public static string EnsureTraillingString(this string value, string trailing)
        {
            if (string.IsNullOrEmpty(trailing))
            {
                return value ?? string.Empty;
            }

            value = value ?? string.Empty;
            return value.EndsWith(trailing, StringComparison.Ordinal) ? value : value + trailing;
        }

        public static string ToNotNullOrEmpty(string value, string defaultValue)
        {
            return string.IsNullOrEmpty(value) ? defaultValue : value;
        }

        public static string EnsureTraillingSlash(string value)
        {
            return string.IsNullOrEmpty(value) ? string.Empty : value.EnsureTraillingString("\\");
        }

        public static string AddPortToURL(string url, decimal port)
        {
            if (string.IsNullOrEmpty(url) || port <= 0)
            {
                return url;
            }

            var builder = new UriBuilder(url.Contains("://") ? url : "https://" + url) { Port = (int)port };
            return builder.Uri.ToString();
        }

        public static byte[] ToBytes(string value)
        {
            return System.Text.Encoding.UTF8.GetBytes(value ?? string.Empty);
        }

        public static string[] SplitLines(this string value)
        {
            return (value ?? string.Empty).Split(new[] { "\r\n", "\n", "\r" }, StringSplitOptions.None);
        }

        public static string FromBytes(byte[] bytes)
        {
            return bytes == null ? null : System.Text.Encoding.UTF8.GetString(bytes);
        }

        public static string FromSecureString(this SecureString value)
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

        public static string Concat(System.Collections.Generic.IEnumerable<string> values, string separator)
        {
            return values == null ? string.Empty : string.Join(separator, values);
        }

        public static bool AreCaseInsensitiveEquals(string a, string b)
        {
            return string.Equals(a, b, StringComparison.InvariantCultureIgnoreCase);
        }

        public static int GetHashCode32(string value)
        {
            unchecked
            {
                var hash = (int)2166136261;
                foreach (var c in value ?? string.Empty)
                {
                    hash = (hash ^ c) * 16777619;
                }

                return hash;
            }
        }

        public static string NullToEmpty(string value)
        {
            return value ?? string.Empty;
        }

        /// <summary>
        /// The value without the double or single quotes around it.
        /// </summary>
        public static string RemoveQuotes(string value)
        {
            if (value != null && value.Length >= 2 && (value[0] == '"' || value[0] == '\'') && value[value.Length - 1] == value[0])
            {
                return value.Substring(1, value.Length - 2);
            }

            return value;
        }

        /// <summary>
        /// Substring that keeps within the string: an index or a length out of range gives what is left, or an empty string.
        /// </summary>
        public static string SafeSubstring(this string value, int startIndex)
        {
            return SafeSubstring(value, startIndex, int.MaxValue);
        }

        public static string SafeSubstring(this string value, int startIndex, int length)
        {
            if (string.IsNullOrEmpty(value) || length <= 0 || startIndex >= value.Length)
            {
                return string.Empty;
            }

            startIndex = Math.Max(startIndex, 0);
            return value.Substring(startIndex, Math.Min(length, value.Length - startIndex));
        }

        public static Guid ToGuid(this string value)
        {
            return Guid.TryParse(value, out var guid) ? guid : Guid.Empty;
        }

        public static SecureString ToSecureString(this string value)
        {
            var result = new SecureString();
            foreach (var c in value ?? string.Empty)
            {
                result.AppendChar(c);
            }

            result.MakeReadOnly();
            return result;
        }
        #endregion
    }
}
