namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A keyboard of the machine.
    /// </summary>
    public class InventoryKeyboard
    {
        public string ComputerName { get; set; }

        public string Description { get; set; }

        public string Layout { get; set; }
    }
}
