namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A processor of the machine.
    /// </summary>
    public class InventoryProcessor
    {
        public string ComputerName { get; set; }

        public string Name { get; set; }

        public int NumberOfCores { get; set; }

        [Inventory(Sufix = " MHz")]
        public int MaxClockSpeed { get; set; }
    }
}
