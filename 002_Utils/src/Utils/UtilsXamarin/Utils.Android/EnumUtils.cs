/*
 * Lists the named values of an enum type, optionally leaving some out, in the order Enum.GetValues
 * returns them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Daldevel.Utils.Android
{
    public static class EnumUtils
    {
        /// <summary>
        /// Retrieves Enum values of a specific type
        /// </summary>
        public static List<T> GetEnumValues<T>(T[] excluded = null) where T : struct, IConvertible
        {
            if (!typeof(T).IsEnum) return null;

            var values = (T[])Enum.GetValues(typeof(T));

            var enumFlags = new List<T>();

            if (excluded != null)
            {
                // Except also drops duplicate values, so enum members sharing one value appear
                // once here but once per name in the other branch.
                enumFlags.AddRange(values.Except(excluded));
            }
            else
            {
                enumFlags.AddRange(values);
            }

            return enumFlags;
        }
    }
}
