namespace Daldevel.RemoteDesktopManager.Business
{
    public class DataEntryBankConnectionTypeDescriptor : DataEntryConnectionTypeDescriptor
    {
        public override DataEntryConnectionType ConnectionType
        {
            get { return DataEntryConnectionType.BankInformation; }
        }

        public override string Name
        {
            get { return "Bank Information"; }
        }
    }
}
