namespace RemoteDesktopManager.AddOn
{
    /// <summary>
    /// An entry as add-ons see it.
    /// </summary>
    public interface ISession
    {
    }
}
