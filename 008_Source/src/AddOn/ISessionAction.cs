namespace RemoteDesktopManager.AddOn
{
    /// <summary>
    /// An action that an entry type offers on its entries.
    /// </summary>
    public interface ISessionAction
    {
    }
}
