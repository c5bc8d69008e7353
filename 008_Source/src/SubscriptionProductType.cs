namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The product of an online subscription.
    /// </summary>
    public enum SubscriptionProductType
    {
        None,
        Basic,
        Db,
        Enterprise,
        Personal,
        Pro,
        Professional,
        Server
    }
}
