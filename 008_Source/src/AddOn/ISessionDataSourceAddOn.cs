namespace RemoteDesktopManager.AddOn
{
    /// <summary>
    /// An add-on that adds a kind of data source.
    /// </summary>
    public interface ISessionDataSourceAddOn : IAddOn
    {
    }
}
