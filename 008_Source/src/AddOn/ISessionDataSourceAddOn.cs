using System;
using Core.Graphics;

namespace RemoteDesktopManager.AddOn
{
    /// <summary>
    /// An add-on that supplies a data source type.
    /// </summary>
    public interface ISessionDataSourceAddOn : IAddOn
    {
        IImage LargeImage { get; }

        ISessionDataSource CreateDataSource(Guid dataSourceID, string properties);
    }
}
