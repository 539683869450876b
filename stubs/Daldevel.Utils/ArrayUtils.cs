// Stand-in for ArrayUtils of the maker's Daldevel.Utils library, which can't be had here: the members that the code calls.
using System;
using System.Collections.Generic;

namespace Daldevel.Utils
{
    public static class ArrayUtils
    {
        #region Methods
        /// <summary>
        /// The items of the array in reverse order, as a sequence (the array is left as it is).
        /// </summary>
        public static IEnumerable<T> Reverse<T>(this T[] array)
        {
            return System.Linq.Enumerable.Reverse(array);
        }

        public static T[] AddToArray<T>(T[] array, T item)
        {
            var result = new T[(array?.Length ?? 0) + 1];
            array?.CopyTo(result, 0);
            result[result.Length - 1] = item;
            return result;
        }

        /// <summary>
        /// The items of both arrays, each once, those of the first array first.
        /// </summary>
        public static T[] Merge<T>(T[] first, T[] second)
        {
            var result = new List<T>();

            foreach (T item in (first ?? new T[0]))
            {
                if (!result.Contains(item))
                {
                    result.Add(item);
                }
            }

            foreach (T item in (second ?? new T[0]))
            {
                if (!result.Contains(item))
                {
                    result.Add(item);
                }
            }

            return result.ToArray();
        }

        public static bool IsNullOrEmpty(Array array)
        {
            return array == null || array.Length == 0;
        }

        public static bool IsNullOrEmpty<T>(this T[] array)
        {
            return array == null || array.Length == 0;
        }

        public static bool IsNullOrEmpty<T>(this List<T> list)
        {
            return list == null || list.Count == 0;
        }
        #endregion

        /// <summary>
        /// An empty array of strings.
        /// </summary>
        public static string[] Empty => new string[0];
    }
}
