// Stand-in for ExtensionUtils of the maker's Daldevel.Utils library, which can't be had here: the members that the code calls.
using System.Collections.Generic;
using System.Linq;

namespace Daldevel.Utils
{
    public static class ExtensionUtils
    {
        #region Methods
        public static bool IsEmpty<T>(IEnumerable<T> items)
        {
            return items == null || !items.Any();
        }
        #endregion
    }
}
