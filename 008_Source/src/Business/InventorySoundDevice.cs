namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A sound device of the machine.
    /// </summary>
    public class InventorySoundDevice
    {
        public string ComputerName { get; set; }

        public string Name { get; set; }

        public string Manufacturer { get; set; }
    }
}
