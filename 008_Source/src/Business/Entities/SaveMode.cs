namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>
    /// Whether an item is saved as a new row or over an existing one.
    /// </summary>
    public enum SaveMode
    {
        Add,
        Update,
        Delete
    }
}
