namespace Daldevel.Utils
{
    /// <summary>
    /// Hands a data table over to the portable layer.
    /// </summary>
    public static class DataTableUtils
    {
        public static Core.DataTable ToPortableDataTable(this System.Data.DataTable table)
        {
            if (table == null)
            {
                return null;
            }

            var result = new Core.DataTable { TableName = table.TableName };
            result.Merge(table);
            return result;
        }
    }
}
