namespace Daldevel.RemoteDesktopManager.Business
{
    public class ContactTypeCustomerDescriptor : ContactTypeDescriptor
    {
        public override ContactConnectionType ConnectionType
        {
            get { return ContactConnectionType.OtherContact; }
        }

        public override string Name
        {
            get { return "Customer"; }
        }
    }
}
