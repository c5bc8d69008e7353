namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The outcome of saving one row of a data source's security tables.
    /// </summary>
    public enum SaveDataRowResult
    {
        None,
        Insert,
        Inserted,
        Update,
        Updated,
        Created,
        Cancel,
        Refused,
        DuplicateEntry,
        Failed,
        Error
    }
}
