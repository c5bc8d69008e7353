using System;
using System.Data;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// Reads typed values from a row of a data source's table; a missing column or a null reads as the default.
    /// </summary>
    public static class DataRowHelper
    {
        public static string GetStringField(DataRow dataRow, string field)
        {
            var value = GetValue(dataRow, field);
            return value == null ? null : Convert.ToString(value);
        }

        public static Guid GetGuidField(DataRow dataRow, string field)
        {
            return GetNullableGuidField(dataRow, field) ?? Guid.Empty;
        }

        public static Guid? GetNullableGuidField(DataRow dataRow, string field)
        {
            var value = GetValue(dataRow, field);
            if (value is Guid)
            {
                return (Guid)value;
            }

            Guid result;
            return value != null && Guid.TryParse(Convert.ToString(value), out result) ? result : (Guid?)null;
        }

        public static bool GetBoolField(DataRow dataRow, string field, bool defaultValue)
        {
            var value = GetValue(dataRow, field);
            return value == null ? defaultValue : Convert.ToBoolean(value);
        }

        public static int GetIntField(DataRow dataRow, string field)
        {
            var value = GetValue(dataRow, field);
            return value == null ? 0 : Convert.ToInt32(value);
        }

        public static DateTime GetDateTimeField(DataRow dataRow, string field)
        {
            var value = GetValue(dataRow, field);
            return value == null ? DateTime.MinValue : Convert.ToDateTime(value);
        }

        private static object GetValue(DataRow dataRow, string field)
        {
            if (dataRow == null || !dataRow.Table.Columns.Contains(field) || dataRow.IsNull(field))
            {
                return null;
            }

            return dataRow[field];
        }
    }
}
