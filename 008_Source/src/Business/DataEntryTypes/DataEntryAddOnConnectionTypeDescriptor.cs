using RemoteDesktopManager.AddOn;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The kind of data entry an add-on adds; its sub-type is the add-on's ID.
    /// </summary>
    public class DataEntryAddOnConnectionTypeDescriptor : DataEntryConnectionTypeDescriptor
    {
        public DataEntryAddOnConnectionTypeDescriptor(IDataEntryAddOn dataEntryAddOn)
        {
            DataEntryAddOn = dataEntryAddOn;
        }

        public IDataEntryAddOn DataEntryAddOn { get; private set; }

        public override DataEntryConnectionType ConnectionType
        {
            get { return DataEntryConnectionType.AddOn; }
        }

        public override string SubType
        {
            get { return DataEntryAddOn.AddOnID.ToString(); }
        }

        public override string Name
        {
            get { return DataEntryAddOn.Name; }
        }
    }
}
