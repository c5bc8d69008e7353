namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The machine's time zone.
    /// </summary>
    public class InventoryTimeZone
    {
        public string Description { get; set; }
    }
}
