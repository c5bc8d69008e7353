namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The credit cards (data entries) whose expiration date is past.
    /// </summary>
    public class NotificationExpiredCreditCardDescriptor : NotificationInfoDescriptor
    {
        public override string ID => "ExpiredCreditCard";

        public override NotificationInfo[] Refresh()
        {
            return ExpiredEntries(c => c.ConnectionType == ConnectionType.DataEntry && c.DataEntry.HasType(DataEntryConnectionType.CreditCard) ? c.DataEntry.CreditCardExpirationDate : null,
                "The credit card {0} expired on {1}.");
        }
    }
}
