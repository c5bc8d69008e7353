namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A local account of the machine.
    /// </summary>
    public class InventoryLocalAccount
    {
        public string ComputerName { get; set; }

        public string Name { get; set; }

        public bool Disabled { get; set; }
    }
}
