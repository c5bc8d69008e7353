namespace Daldevel.RemoteDesktopManager.Business
{
    public class ContactTypeSupplierDescriptor : ContactTypeDescriptor
    {
        public override ContactConnectionType ConnectionType
        {
            get { return ContactConnectionType.SellerContact; }
        }

        public override string Name
        {
            get { return "Supplier"; }
        }
    }
}
