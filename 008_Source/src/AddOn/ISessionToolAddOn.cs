namespace RemoteDesktopManager.AddOn
{
    /// <summary>
    /// An add-on that adds a tool run on an entry.
    /// </summary>
    public interface ISessionToolAddOn : IAddOn
    {
    }
}
