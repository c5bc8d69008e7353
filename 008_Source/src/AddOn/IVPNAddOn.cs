namespace RemoteDesktopManager.AddOn
{
    /// <summary>
    /// An add-on that opens a VPN before an entry connects.
    /// </summary>
    public interface IVPNAddOn : IAddOn
    {
    }
}
