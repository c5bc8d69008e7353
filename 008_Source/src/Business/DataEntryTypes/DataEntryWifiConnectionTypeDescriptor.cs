namespace Daldevel.RemoteDesktopManager.Business
{
    public class DataEntryWifiConnectionTypeDescriptor : DataEntryConnectionTypeDescriptor
    {
        public override DataEntryConnectionType ConnectionType
        {
            get { return DataEntryConnectionType.WifiKey; }
        }

        public override string Name
        {
            get { return "Wi-Fi Key"; }
        }
    }
}
