namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A monitor of the machine.
    /// </summary>
    public class InventoryMonitor
    {
        public string ComputerName { get; set; }

        public string Name { get; set; }

        public int ScreenWidth { get; set; }

        public int ScreenHeight { get; set; }
    }
}
