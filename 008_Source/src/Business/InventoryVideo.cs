namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A video adapter of the machine.
    /// </summary>
    public class InventoryVideo
    {
        public string ComputerName { get; set; }

        public string Name { get; set; }

        public string VideoModeDescription { get; set; }
    }
}
