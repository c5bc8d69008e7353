namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A motherboard of the machine.
    /// </summary>
    public class InventoryMotherboard
    {
        public string ComputerName { get; set; }

        public string Manufacturer { get; set; }

        public string Product { get; set; }

        public string SerialNumber { get; set; }
    }
}
