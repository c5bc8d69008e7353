namespace Daldevel.RemoteDesktopManager.Business
{
    public class DataEntryPassportConnectionTypeDescriptor : DataEntryConnectionTypeDescriptor
    {
        public override DataEntryConnectionType ConnectionType
        {
            get { return DataEntryConnectionType.Passport; }
        }

        public override string Name
        {
            get { return "Passport"; }
        }
    }
}
