namespace RemoteDesktopManager.AddOn
{
    /// <summary>
    /// An entry (session or data entry) as add-ons see it.
    /// </summary>
    public interface ISessionDataEntry : ISession
    {
    }
}
