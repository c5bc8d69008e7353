namespace Daldevel.RemoteDesktopManager.Business
{
    public class DataEntrySafeDepositConnectionTypeDescriptor : DataEntryConnectionTypeDescriptor
    {
        public override DataEntryConnectionType ConnectionType
        {
            get { return DataEntryConnectionType.SafeDeposit; }
        }

        public override string Name
        {
            get { return "Safe Deposit"; }
        }
    }
}
