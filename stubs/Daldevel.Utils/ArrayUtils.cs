// Stand-in for ArrayUtils of the maker's Daldevel.Utils library, which can't be had here: the members that the code calls.
using System;
using System.Collections.Generic;

namespace Daldevel.Utils
{
    public static class ArrayUtils
    {
        #region Methods
        public static T[] AddToArray<T>(T[] array, T item)
        {
            var result = new T[(array?.Length ?? 0) + 1];
            array?.CopyTo(result, 0);
            result[result.Length - 1] = item;
            return result;
        }

        public static bool IsNullOrEmpty(Array array)
        {
            return array == null || array.Length == 0;
        }

        public static bool IsNullOrEmpty<T>(this List<T> list)
        {
            return list == null || list.Count == 0;
        }
        #endregion
    }
}
