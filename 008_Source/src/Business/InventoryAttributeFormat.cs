namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// How an inventory value is shown.
    /// </summary>
    public enum InventoryAttributeFormat
    {
        None,
        FileSize
    }
}
