using System;
using System.Collections.Generic;
using RemoteDesktopManager.AddOn;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The members of DataSourceTypeManager (Android/Services.Android/Managers/DataSourceTypeManager.cs) that the add-on
    /// catalogue calls: the data-source add-ons it registers.
    /// </summary>
    public static class DataSourceTypeManager
    {
        private static readonly List<ISessionDataSourceAddOn> ms_sessionDataSourceAddOnList = new List<ISessionDataSourceAddOn>();

        public static ISessionDataSourceAddOn[] AddOns => ms_sessionDataSourceAddOnList.ToArray();

        public static void RegisterAddOn(ISessionDataSourceAddOn sessionDataSourceAddOn, bool isAddOn)
        {
            if (sessionDataSourceAddOn == null || sessionDataSourceAddOn.AddOnID == Guid.Empty)
            {
                return;
            }
            ms_sessionDataSourceAddOnList.Add(sessionDataSourceAddOn);
        }
    }
}
