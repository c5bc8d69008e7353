namespace RemoteDesktopManager.AddOn
{
    /// <summary>
    /// An add-on that adds a kind of data entry.
    /// </summary>
    public interface IDataEntryAddOn : IAddOn
    {
    }
}
