namespace Daldevel.RemoteDesktopManager.Business
{
    public class DataEntryEmailAccountConnectionTypeDescriptor : DataEntryConnectionTypeDescriptor
    {
        public override DataEntryConnectionType ConnectionType
        {
            get { return DataEntryConnectionType.EmailAccount; }
        }

        public override string Name
        {
            get { return "Email Account"; }
        }
    }
}
