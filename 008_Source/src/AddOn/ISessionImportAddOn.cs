namespace RemoteDesktopManager.AddOn
{
    /// <summary>
    /// An add-on that imports entries from another application's files.
    /// </summary>
    public interface ISessionImportAddOn : IAddOn
    {
    }
}
