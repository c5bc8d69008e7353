namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A network adapter of the machine.
    /// </summary>
    public class InventoryNetworkAdapter
    {
        public string Name { get; set; }

        public string MACAddress { get; set; }

        public string IPAddress { get; set; }
    }
}
