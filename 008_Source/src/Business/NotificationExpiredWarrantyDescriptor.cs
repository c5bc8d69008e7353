namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The entries whose warranty has run out.
    /// </summary>
    public class NotificationExpiredWarrantyDescriptor : NotificationInfoDescriptor
    {
        public override string ID => "ExpiredWarranty";

        public override NotificationInfo[] Refresh()
        {
            return ExpiredEntries(c => c.MetaInformation.WarrantyExpirationDate, "The warranty of {0} expired on {1}.");
        }
    }
}
