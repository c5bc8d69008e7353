using System;
using Core.Graphics;

namespace RemoteDesktopManager.AddOn
{
    /// <summary>
    /// An add-on that supplies a data source type.
    /// </summary>
    public interface ISessionDataSourceAddOn
    {
        Guid AddOnID { get; }

        string Name { get; }

        IImage LargeImage { get; }

        IImage SmallImage { get; }

        ISessionDataSource CreateDataSource(Guid dataSourceID, string properties);
    }
}
