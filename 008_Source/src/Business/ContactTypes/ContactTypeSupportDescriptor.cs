namespace Daldevel.RemoteDesktopManager.Business
{
    public class ContactTypeSupportDescriptor : ContactTypeDescriptor
    {
        public override ContactConnectionType ConnectionType
        {
            get { return ContactConnectionType.ITContact; }
        }

        public override string Name
        {
            get { return "Support"; }
        }
    }
}
