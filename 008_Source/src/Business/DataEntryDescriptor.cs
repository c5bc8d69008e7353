namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The Information Entry entry type.
    /// </summary>
    public class DataEntryDescriptor : ConnectionTypeDescriptor
    {
        public override ConnectionType ConnectionType => ConnectionType.DataEntry;

        public override string Name => "Information Entry";

        public override bool SupportCredentials => false;

        public override bool SupportOpen => false;
    }
}
