namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The entries whose expiration date is past.
    /// </summary>
    public class NotificationExpiredConnectionDescriptor : NotificationInfoDescriptor
    {
        public override string ID => "ExpiredConnection";

        public override NotificationInfo[] Refresh()
        {
            return ExpiredEntries(c => c.MetaInformation.Expiration?.ToLocalTime(), "The entry {0} expired on {1}.");
        }
    }
}
