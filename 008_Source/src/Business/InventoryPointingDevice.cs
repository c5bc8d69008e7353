namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A pointing device of the machine.
    /// </summary>
    public class InventoryPointingDevice
    {
        public string ComputerName { get; set; }

        public string Description { get; set; }

        public int NumberOfButtons { get; set; }
    }
}
