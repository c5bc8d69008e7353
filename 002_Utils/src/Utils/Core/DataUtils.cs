/*
 * Reads columns from an IDataReader by ordinal, substituting a fallback (false, the given default,
 * or null) when the reader is null or the column holds a database null. ReadBoolean reads an Int32
 * and treats only 1 as true.
 */
using System.Data;

namespace Daldevel.Utils
{
	public static class DataUtils
	{
        public static bool ReadBoolean(IDataReader reader, int index)
        {
            if (reader == null)
            {
                return false;
            }

            if (reader.IsDBNull(index))
            {
                return false;
            }

            return (reader.GetInt32(index) == 1);
        }

        public static int ReadInt(IDataReader reader, int index, int defaultValue)
        {
            if (reader == null)
            {
                return defaultValue;
            }

            if (reader.IsDBNull(index))
            {
                return defaultValue;
            }

            return reader.GetInt32(index);
        }

        public static string ReadString(IDataReader reader, int index)
        {
            if (reader == null)
            {
                return null;
            }

            if (reader.IsDBNull(index))
            {
                return null;
            }

            return reader.GetString(index);
        }
	}
}
