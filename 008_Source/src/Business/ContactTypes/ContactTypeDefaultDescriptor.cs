namespace Daldevel.RemoteDesktopManager.Business
{
    public class ContactTypeDefaultDescriptor : ContactTypeDescriptor
    {
        public override ContactConnectionType ConnectionType
        {
            get { return ContactConnectionType.None; }
        }

        public override string Name
        {
            get { return "Default"; }
        }
    }
}
