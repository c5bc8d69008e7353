/*
 * Keeps a static registry of connection data source types and session data source add-ons. The
 * static constructor registers fourteen built-in types in a fixed order. RegisterAddOn stores an
 * add-on and also registers an AddOnConnectionDataSource that carries the add-on's id. The lookups
 * scan in registration order and return the first match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using RemoteDesktopManager.AddOn;
namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class DataSourceTypeManager
    {
        #region static
        private static readonly List<ISessionDataSourceAddOn> ms_sessionDataSourceAddOnList = new List<ISessionDataSourceAddOn>();

        private static readonly List<BaseConnectionDataSource> ms_dataSourceTypes = new List<BaseConnectionDataSource>();

        /// <summary>
        /// Returns a new array on each read, so callers cannot change the registry through it.
        /// </summary>
        public static BaseConnectionDataSource[] DataSourceTypes
        {
            get { return ms_dataSourceTypes.ToArray(); }
        }

        static DataSourceTypeManager()
        {
            ms_dataSourceTypes.Clear();

            RegisterDataSource(new SQLServerConnectionDataSource());
            RegisterDataSource(new XmlConnectionDataSource());
            RegisterDataSource(new S3ConnectionDataSource());
            RegisterDataSource(new RDMOConnectionDataSource());
            RegisterDataSource(new DaldevelOnlineDriveConnectionDataSource());
            RegisterDataSource(new RDMSConnectionDataSource());
            RegisterDataSource(new DropBoxConnectionDataSource());
            RegisterDataSource(new FtpConnectionDataSource());
            RegisterDataSource(new WebDavConnectionDataSource());
            RegisterDataSource(new SFTPConnectionDataSource());
            RegisterDataSource(new MySQLConnectionDataSource());
            RegisterDataSource(new MariaDBConnectionDataSource());
            RegisterDataSource(new SQLiteConnectionDataSource());
            RegisterDataSource(new GoogleDriveConnectionDataSource());
        }

        /// <summary>
        /// RegisterAddOn does not reject duplicate ids, so when several add-ons share an id the
        /// earliest registered one is returned. Null means no match.
        /// </summary>
        public static ISessionDataSourceAddOn FindAddOn(Guid addOnId)
        {
            foreach (var sessionDataSourceAddOn in ms_sessionDataSourceAddOnList.Where(x => x.AddOnID == addOnId))
            {
                return sessionDataSourceAddOn;
            }

            return null;
        }

        /// <summary>
        /// Matches the short class name only. Every add-on entry has the same type,
        /// AddOnConnectionDataSource, so looking up that name returns the type whichever add-on
        /// matched. The result is the Type, not the registered instance.
        /// </summary>
        public static Type FindType(string name)
        {
            foreach (var connectionTemplateBase in DataSourceTypes)
            {
                Type t = connectionTemplateBase.GetType();
                if (t.Name == name)
                {
                    return t;
                }
            }

            return null;
        }

        public static void RegisterAddOn(ISessionDataSourceAddOn sessionDataSourceAddOn, bool isAddOn)
        {
            // A null add-on or one with an empty id is ignored without any error, and no data
            // source entry is added for it.
            if (sessionDataSourceAddOn == null || sessionDataSourceAddOn.AddOnID == Guid.Empty)
            {
                return;
            }
            ms_sessionDataSourceAddOnList.Add(sessionDataSourceAddOn);
            RegisterDataSource(new AddOnConnectionDataSource
            {
                AddOnID = sessionDataSourceAddOn.AddOnID,
                IsAddOn = isAddOn
            });
        }

        /// <summary>
        /// Appends without checking for duplicates.
        /// </summary>
        public static void RegisterDataSource(BaseConnectionDataSource dataSource)
        {
            ms_dataSourceTypes.Add(dataSource);
        }

        /// <summary>
        /// Passes the call to the data source's own SetDefaultSettings.
        /// </summary>
        public static void SetDefaultSettings(BaseConnectionDataSource connectionDataSource)
        {
            connectionDataSource.SetDefaultSettings();
        }

        #endregion
    }
}
