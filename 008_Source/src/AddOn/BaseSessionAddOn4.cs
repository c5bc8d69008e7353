namespace RemoteDesktopManager.AddOn
{
    /// <summary>
    /// The base of an add-on that adds an entry type, with its own version.
    /// </summary>
    public abstract class BaseSessionAddOn4 : BaseSessionAddOn3
    {
    }
}
