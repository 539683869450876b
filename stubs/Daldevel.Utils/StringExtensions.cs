// Stand-in for the string extensions of the maker's Daldevel.Utils library, in namespace Daldevel so that every Daldevel.* file sees them.
using System;

namespace Daldevel
{
    public static class StringExtensions
    {
        #region Methods
        public static string NullToEmpty(this string value)
        {
            return value ?? string.Empty;
        }

        public static Guid ToGuid(this string value)
        {
            return Guid.TryParse(value, out var guid) ? guid : Guid.Empty;
        }
        #endregion
    }
}
