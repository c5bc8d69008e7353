namespace Daldevel.RemoteDesktopManager.Business
{
    public class ContactTypeFamillyDescriptor : ContactTypeDescriptor
    {
        public override ContactConnectionType ConnectionType
        {
            get { return ContactConnectionType.Personal; }
        }

        public override string Name
        {
            get { return "Family"; }
        }
    }
}
