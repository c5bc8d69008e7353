namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Another device of the machine.
    /// </summary>
    public class InventorySimpleDevice
    {
        public string Name { get; set; }

        public string Description { get; set; }
    }
}
