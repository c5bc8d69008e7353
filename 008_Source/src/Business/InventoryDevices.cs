namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The input and other devices of the machine.
    /// </summary>
    public class InventoryDevices
    {
        public InventoryKeyboard[] Keyboards { get; set; }

        public InventoryPointingDevice[] PointingDevices { get; set; }

        public InventorySimpleDevice[] SimpleDevice { get; set; }
    }
}
