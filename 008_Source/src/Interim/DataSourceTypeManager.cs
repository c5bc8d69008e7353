using System;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The member of DataSourceTypeManager (Android/Services.Android/Managers/DataSourceTypeManager.cs) that the options
    /// call to read their saved data sources back: the data-source types it registers that are in the build.
    /// </summary>
    public static class DataSourceTypeManager
    {
        private static readonly Type[] DataSourceTypes =
        {
            typeof(SQLServerConnectionDataSource),
            typeof(XmlConnectionDataSource),
            typeof(S3ConnectionDataSource),
            typeof(RDMOConnectionDataSource),
            typeof(DaldevelOnlineDriveConnectionDataSource),
            typeof(RDMSConnectionDataSource),
            typeof(DropBoxConnectionDataSource),
            typeof(FtpConnectionDataSource),
            typeof(SFTPConnectionDataSource),
            typeof(MySQLConnectionDataSource),
            typeof(MariaDBConnectionDataSource)
        };

        public static Type FindType(string name)
        {
            foreach (Type t in DataSourceTypes)
            {
                if (t.Name == name)
                {
                    return t;
                }
            }

            return null;
        }

        private static readonly List<global::RemoteDesktopManager.AddOn.ISessionDataSourceAddOn> ms_sessionDataSourceAddOnList = new List<global::RemoteDesktopManager.AddOn.ISessionDataSourceAddOn>();

        public static global::RemoteDesktopManager.AddOn.ISessionDataSourceAddOn[] AddOns => ms_sessionDataSourceAddOnList.ToArray();

        public static void RegisterAddOn(global::RemoteDesktopManager.AddOn.ISessionDataSourceAddOn sessionDataSourceAddOn, bool isAddOn)
        {
            if (sessionDataSourceAddOn == null || sessionDataSourceAddOn.AddOnID == Guid.Empty)
            {
                return;
            }
            ms_sessionDataSourceAddOnList.Add(sessionDataSourceAddOn);
        }
    }
}
