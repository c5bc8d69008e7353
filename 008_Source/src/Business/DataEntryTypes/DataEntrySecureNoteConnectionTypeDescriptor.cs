namespace Daldevel.RemoteDesktopManager.Business
{
    public class DataEntrySecureNoteConnectionTypeDescriptor : DataEntryConnectionTypeDescriptor
    {
        public override DataEntryConnectionType ConnectionType
        {
            get { return DataEntryConnectionType.SecureNote; }
        }

        public override string Name
        {
            get { return "Secure Note"; }
        }
    }
}
