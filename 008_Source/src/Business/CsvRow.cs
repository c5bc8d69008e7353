namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// One row of a CSV export: one value per column.
    /// </summary>
    public class CsvRow
    {
        private readonly string[] values;

        public CsvRow(int columnCount)
        {
            values = new string[columnCount];
        }

        public void SetValue(int index, string value)
        {
            values[index] = value;
        }
    }
}
