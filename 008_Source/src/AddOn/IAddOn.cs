using System;

namespace RemoteDesktopManager.AddOn
{
    /// <summary>
    /// An add-on: its identity, name and image.
    /// </summary>
    public interface IAddOn
    {
        Guid AddOnID { get; }

        string Name { get; }

        Core.Graphics.IImage SmallImage { get; }
    }
}
