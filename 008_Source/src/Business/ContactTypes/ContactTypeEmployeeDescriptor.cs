namespace Daldevel.RemoteDesktopManager.Business
{
    public class ContactTypeEmployeeDescriptor : ContactTypeDescriptor
    {
        public override ContactConnectionType ConnectionType
        {
            get { return ContactConnectionType.SubContractor; }
        }

        public override string Name
        {
            get { return "Employee"; }
        }
    }
}
