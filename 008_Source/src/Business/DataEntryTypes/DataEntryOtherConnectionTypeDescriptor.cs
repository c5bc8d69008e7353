namespace Daldevel.RemoteDesktopManager.Business
{
    public class DataEntryOtherConnectionTypeDescriptor : DataEntryConnectionTypeDescriptor
    {
        public override DataEntryConnectionType ConnectionType
        {
            get { return DataEntryConnectionType.Other; }
        }

        public override string Name
        {
            get { return "Other"; }
        }
    }
}
