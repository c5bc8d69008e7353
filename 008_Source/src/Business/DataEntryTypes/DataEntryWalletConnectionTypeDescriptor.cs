namespace Daldevel.RemoteDesktopManager.Business
{
    public class DataEntryWalletConnectionTypeDescriptor : DataEntryConnectionTypeDescriptor
    {
        public override DataEntryConnectionType ConnectionType
        {
            get { return DataEntryConnectionType.Wallet; }
        }

        public override string Name
        {
            get { return "Wallet"; }
        }
    }
}
