namespace Daldevel.RemoteDesktopManager.Business
{
    public class DataEntryCreditCardConnectionTypeDescriptor : DataEntryConnectionTypeDescriptor
    {
        public override DataEntryConnectionType ConnectionType
        {
            get { return DataEntryConnectionType.CreditCard; }
        }

        public override string Name
        {
            get { return "Credit Card"; }
        }
    }
}
