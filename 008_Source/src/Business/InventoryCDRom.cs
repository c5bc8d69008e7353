namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// An optical drive of the machine.
    /// </summary>
    public class InventoryCDRom
    {
        public string ComputerName { get; set; }

        public string Name { get; set; }

        public string Drive { get; set; }
    }
}
