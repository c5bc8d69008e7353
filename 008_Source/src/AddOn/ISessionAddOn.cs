using System;

namespace RemoteDesktopManager.AddOn
{
    /// <summary>
    /// An add-on that adds an entry type.
    /// </summary>
    public interface ISessionAddOn
    {
        Guid AddOnID { get; }

        string Name { get; }
    }
}
