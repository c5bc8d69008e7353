namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A drive of the machine; sizes in bytes.
    /// </summary>
    public class InventoryLogicalDrive
    {
        public string ComputerName { get; set; }

        public string Name { get; set; }

        public string FileSystem { get; set; }

        [Inventory(Format = InventoryAttributeFormat.FileSize)]
        public long Size { get; set; }

        [Inventory(Format = InventoryAttributeFormat.FileSize)]
        public long FreeSpace { get; set; }
    }
}
