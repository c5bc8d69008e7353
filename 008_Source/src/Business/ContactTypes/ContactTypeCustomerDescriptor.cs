namespace Daldevel.RemoteDesktopManager.Business
{
    public class ContactTypeCustomerDescriptor : ContactTypeDescriptor
    {
        public override ContactConnectionType ConnectionType
        {
            get { return ContactConnectionType.OtherContact; }
        }
    }
}
