using System;
using System.Data;

namespace Daldevel.Utils
{
    /// <summary>
    /// Reads typed values from a data record by column index, with database nulls read as the default.
    /// </summary>
    public static class DataReaderUtils
    {
        public static string ReadString(this IDataRecord record, int index)
        {
            return record.IsDBNull(index) ? null : Convert.ToString(record.GetValue(index));
        }

        public static int ReadInt(IDataRecord record, int index, int defaultValue)
        {
            return record.IsDBNull(index) ? defaultValue : Convert.ToInt32(record.GetValue(index));
        }

        public static Guid ReadGuid(IDataRecord record, int index)
        {
            if (record.IsDBNull(index))
            {
                return Guid.Empty;
            }

            var value = record.GetValue(index);
            return value is Guid guid ? guid : new Guid(Convert.ToString(value));
        }

        public static DateTime? ReadDateTime(IDataRecord record, int index, DateTime? defaultValue)
        {
            return record.IsDBNull(index) ? defaultValue : Convert.ToDateTime(record.GetValue(index));
        }

        public static DateTime? ReadNullableDateTime(IDataRecord record, int index)
        {
            return ReadDateTime(record, index, null);
        }

        public static T ReadEnum<T>(IDataRecord record, int index) where T : struct
        {
            if (record.IsDBNull(index))
            {
                return default(T);
            }

            var value = record.GetValue(index);
            return value is string text ? (T)Enum.Parse(typeof(T), text, true) : (T)Enum.ToObject(typeof(T), Convert.ToInt32(value));
        }
    }
}
