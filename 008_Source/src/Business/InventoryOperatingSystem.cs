namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The machine's operating system; memory sizes in kilobytes.
    /// </summary>
    public class InventoryOperatingSystem
    {
        public string ComputerName { get; set; }

        public string Caption { get; set; }

        public string Version { get; set; }

        [Inventory(Format = InventoryAttributeFormat.FileSize)]
        public long FreePhysicalMemory { get; set; }

        [Inventory(Format = InventoryAttributeFormat.FileSize)]
        public long FreeVirtualMemory { get; set; }

        [Inventory(Format = InventoryAttributeFormat.FileSize)]
        public long SizeStoredInPagingFiles { get; set; }

        [Inventory(Format = InventoryAttributeFormat.FileSize)]
        public long TotalVirtualMemorySize { get; set; }

        [Inventory(Format = InventoryAttributeFormat.FileSize)]
        public long TotalVisibleMemorySize { get; set; }
    }
}
