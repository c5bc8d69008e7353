namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// A part of a data source's work (security, attachments, logs, states...), done for its parent.
    /// </summary>
    public abstract class SubDataSource
    {
        protected SubDataSource()
        {
        }

        protected SubDataSource(BaseConnectionDataSource parent)
        {
            Parent = parent;
        }

        public BaseConnectionDataSource Parent { get; set; }

        public virtual bool IsSupported => false;

        public static object ToDBString(string value)
        {
            return string.IsNullOrEmpty(value) ? (object)System.DBNull.Value : value;
        }

        public static object ToDBString(string value, int maxLength)
        {
            return string.IsNullOrEmpty(value) ? (object)System.DBNull.Value : maxLength > 0 && value.Length > maxLength ? value.Substring(0, maxLength) : value;
        }

        public static object ToDBGuid(string value)
        {
            return DatabaseConnectionDataSource.ToDBGuid(value);
        }

        public static object ToDBString(System.Guid? value)
        {
            return value.HasValue ? (object)value.Value.ToString() : System.DBNull.Value;
        }

        public static object ToDBString(int? value, int maxLength)
        {
            return value.HasValue ? ToDBString(value.Value.ToString(System.Globalization.CultureInfo.InvariantCulture), maxLength) : System.DBNull.Value;
        }
    }
}
