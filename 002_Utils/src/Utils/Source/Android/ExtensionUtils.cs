/*
 * LINQ-style extension helpers for sequences, arrays, strings and bytes, each a thin wrapper that
 * handles empty or null input in its own way.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Daldevel.Utils
{
    /// <summary>
    /// Extension methods.
    /// </summary>
    public static class ExtensionUtils
    {
        public static TSource Aggregate<TSource>(this IEnumerable<TSource> source, Func<TSource, TSource, TSource> func, TSource defaultValue)
        {
            // Arrays are reused as they are, and other sequences are read once into an array, so
            // Any and Aggregate do not enumerate the source twice.
            var sourceArray = source as TSource[] ?? source.ToArray();

            // Plain Aggregate throws on an empty sequence, but here an empty input returns
            // defaultValue, e.g. a sum over [] gives the default while [1,2,3] gives 6.
            return !sourceArray.Any() ? defaultValue : sourceArray.Aggregate(func);
        }

        public static IEnumerable<TSource> DistinctBy<TSource, TKey>(
            this IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
        {
            var knownKeys = new HashSet<TKey>();
            foreach (var element in source)
            {
                // HashSet.Add returns false for a key already seen, so only the first element per
                // key is yielded, lazily.
                if (knownKeys.Add(keySelector(element)))
                {
                    yield return element;
                }
            }
        }

        public static IEnumerable<T> ForEach<T>(this IEnumerable<T> list, Action<T> act)
        {
            if (list != null)
            {
                // Materialising first makes act run eagerly, and the returned list holds the same
                // items.
                var list1 = list.ToList();
                foreach (var item in list1)
                {
                    var s = item;
                    act(s);
                }

                return list1;
            }

            return null;
        }

        public static bool IsEmpty<T>(this T[] value)
        {
            if (value == null || value.Length == 0)
            {
                return true;
            }

            return false;
        }

        public static Guid ToGuid(this string value)
        {
            // Unparsable input leaves guid as Guid.Empty, and that value is returned.
            var result = Guid.TryParse(value, out var guid);
            return guid;
        }

        public static string ToHex(this byte[] array)
        {
            return StringUtils.ByteArrayToHexString(array);
        }

        public static T[] ToSingleArray<T>(this T value)
        {
            return new[] { value };
        }
    }
}
