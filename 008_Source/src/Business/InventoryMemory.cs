namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A memory module of the machine.
    /// </summary>
    public class InventoryMemory
    {
        public string ComputerName { get; set; }

        public string DeviceLocator { get; set; }

        [Inventory(Format = InventoryAttributeFormat.FileSize)]
        public long Capacity { get; set; }
    }
}
