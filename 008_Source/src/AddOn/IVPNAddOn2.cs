namespace RemoteDesktopManager.AddOn
{
    /// <summary>
    /// A VPN add-on with a description and a large image.
    /// </summary>
    public interface IVPNAddOn2 : IVPNAddOn
    {
        string AddOnDescription { get; }

        Core.Graphics.IImage LargeImage { get; }
    }
}
