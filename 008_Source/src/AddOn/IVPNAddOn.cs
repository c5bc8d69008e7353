using System;

namespace RemoteDesktopManager.AddOn
{
    /// <summary>
    /// An add-on that adds a VPN type.
    /// </summary>
    public interface IVPNAddOn : IAddOn
    {
    }
}
