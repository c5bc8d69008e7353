namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The Azure Table Storage entry type.
    /// </summary>
    public class AzureTableStorageConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public override ConnectionType ConnectionType => ConnectionType.AzureTableStorage;

        public override string Name => "Azure Table Storage";
    }
}
