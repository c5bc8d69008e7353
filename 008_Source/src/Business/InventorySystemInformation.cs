namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The inventory of a machine: its system, hardware, operating system, devices, drives, network, printers, accounts, products and hot fixes.
    /// </summary>
    public class InventorySystemInformation
    {
        public InventorySystem System { get; set; }

        public InventoryTimeZone TimeZone { get; set; }

        public InventoryBios Bios { get; set; }

        public InventoryOperatingSystem OperatingSystem { get; set; }

        public InventoryMotherboard[] Motherboards { get; set; }

        public InventoryProcessor[] Processors { get; set; }

        public InventoryMemory[] Memory { get; set; }

        public InventoryCDRom[] CDRoms { get; set; }

        public InventorySoundDevice[] SoundDevice { get; set; }

        public InventoryVideo[] Videos { get; set; }

        public InventoryMonitor[] Monitors { get; set; }

        public InventoryDevices Devices { get; set; }

        public InventoryLogicalDrive[] LogicalDrives { get; set; }

        public InventoryNetworkAdapter[] NetworkAdapters { get; set; }

        public InventoryShare[] Shares { get; set; }

        public InventoryPrinter[] Printers { get; set; }

        public InventoryLocalAccount[] LocalAccounts { get; set; }

        public InventoryProduct[] Products { get; set; }

        public InventoryQuickFixEngineering[] QuickFixEngineerings { get; set; }
    }
}
