using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Daldevel.Utils
{
    public static class ArrayUtils
    {
        public static readonly string[] Empty = new string[0];

        public static string BytesToString(byte[] bytes)
        {
            return StringUtils.ByteArrayToHexString(bytes) ?? string.Empty;
        }

        public static bool IsNullOrEmpty(this IEnumerable values)
        {
            if (values == null)
            {
                return true;
            }

            if (values is ICollection collection)
            {
                return collection.Count == 0;
            }

            return !values.GetEnumerator().MoveNext();
        }

        public static bool IsNullOrEmpty<T>(IEnumerable<T> values)
        {
            return values == null || !values.Any();
        }
    }
}
