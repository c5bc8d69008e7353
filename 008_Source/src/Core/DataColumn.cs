namespace Core
{
    /// <summary>
    /// A named column of a <see cref="DataTable"/>.
    /// </summary>
    public class DataColumn : System.Data.DataColumn
    {
        public DataColumn(string columnName)
            : base(columnName)
        {
        }
    }
}
