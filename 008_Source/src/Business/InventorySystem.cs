namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The machine as a whole.
    /// </summary>
    public class InventorySystem
    {
        public string Manufacturer { get; set; }

        public string Model { get; set; }

        public string Domain { get; set; }

        public string UserName { get; set; }
    }
}
