namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A printer of the machine.
    /// </summary>
    public class InventoryPrinter
    {
        public string ComputerName { get; set; }

        public string Name { get; set; }

        public string DriverName { get; set; }

        public string PortName { get; set; }
    }
}
