namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A shared folder of the machine.
    /// </summary>
    public class InventoryShare
    {
        public string ComputerName { get; set; }

        public string Name { get; set; }

        public string Path { get; set; }
    }
}
