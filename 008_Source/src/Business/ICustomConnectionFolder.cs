namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A folder of entries that the user keeps apart from the data source's groups.
    /// </summary>
    public interface ICustomConnectionFolder
    {
        string Name { get; }
    }
}
