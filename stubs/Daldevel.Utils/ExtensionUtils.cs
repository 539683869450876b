// Stand-in for ExtensionUtils of the maker's Daldevel.Utils library, which can't be had here: the members that the code calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Daldevel.Utils
{
    public static class ExtensionUtils
    {
        #region Methods
        public static TAccumulate Aggregate<TSource, TAccumulate>(this IEnumerable<TSource> items, Func<TAccumulate, TSource, TAccumulate> func, TAccumulate seed)
        {
            return (items ?? Enumerable.Empty<TSource>()).Aggregate(seed, func);
        }

        public static bool IsEmpty<T>(this IEnumerable<T> items)
        {
            return items == null || !items.Any();
        }

        public static void AddOrUpdate<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue value)
        {
            dictionary[key] = value;
        }

        public static IEnumerable<T> ForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            if (items == null)
            {
                return items;
            }

            foreach (var item in items)
            {
                action(item);
            }

            return items;
        }
        #endregion
    }
}
