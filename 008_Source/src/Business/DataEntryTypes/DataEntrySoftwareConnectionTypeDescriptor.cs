namespace Daldevel.RemoteDesktopManager.Business
{
    public class DataEntrySoftwareConnectionTypeDescriptor : DataEntryConnectionTypeDescriptor
    {
        public override DataEntryConnectionType ConnectionType
        {
            get { return DataEntryConnectionType.SoftwareLicense; }
        }

        public override string Name
        {
            get { return "Software License"; }
        }
    }
}
