namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>
    /// The kind of event a user's subscription notifies about; stored by name.
    /// </summary>
    public enum EventSubscriptionType
    {
    }
}
