namespace Daldevel.RemoteDesktopManager.Business
{
    public class ContactTypeCompanyDescriptor : ContactTypeDescriptor
    {
        public override ContactConnectionType ConnectionType
        {
            get { return ContactConnectionType.Business; }
        }

        public override string Name
        {
            get { return "Company"; }
        }
    }
}
