namespace Core
{
    /// <summary>
    /// A table of rows under named columns, as the portable layer hands it to the user interface.
    /// </summary>
    public class DataTable : System.Data.DataTable
    {
    }
}
