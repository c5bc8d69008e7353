namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The machine's BIOS.
    /// </summary>
    public class InventoryBios
    {
        public string Manufacturer { get; set; }

        public string Version { get; set; }

        public string SerialNumber { get; set; }
    }
}
