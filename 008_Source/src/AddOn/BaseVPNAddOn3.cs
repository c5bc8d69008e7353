using System;

namespace RemoteDesktopManager.AddOn
{
    /// <summary>
    /// The base of a VPN add-on: its identity and images.
    /// </summary>
    public abstract class BaseVPNAddOn3 : IVPNAddOn2
    {
        public abstract Guid AddOnID { get; }

        public abstract string Name { get; }

        public abstract string AddOnDescription { get; }

        public virtual Core.Graphics.IImage LargeImage
        {
            get { return null; }
        }

        public virtual Core.Graphics.IImage SmallImage
        {
            get { return null; }
        }
    }
}
