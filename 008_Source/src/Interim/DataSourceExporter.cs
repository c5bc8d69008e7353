using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Client.Model
{
    /// <summary>
    /// The data-source export file (DaldevelDNS.Android/Resources/Services/DataSourceExporter.cs), with the data-source
    /// types that are in the build (all but WebDAV and add-on data sources).
    /// </summary>
    [Serializable]
    public class DataSourceExporter
    {
        private readonly SortableBindingList<BaseConnectionDataSource> dataSourceList = new SortableBindingList<BaseConnectionDataSource>();

        [XmlIgnore]
        public SortableBindingList<BaseConnectionDataSource> DataSourceList => dataSourceList;

        [XmlArrayItem(typeof(SQLServerConnectionDataSource))]
        [XmlArrayItem(typeof(XmlConnectionDataSource))]
        [XmlArrayItem(typeof(RDMOConnectionDataSource))]
        [XmlArrayItem(typeof(DaldevelOnlineDriveConnectionDataSource))]
        [XmlArrayItem(typeof(MySQLConnectionDataSource))]
        [XmlArrayItem(typeof(RDMSConnectionDataSource))]
        [XmlArrayItem(typeof(DropBoxConnectionDataSource))]
        [XmlArrayItem(typeof(MariaDBConnectionDataSource))]
        [XmlArrayItem(typeof(S3ConnectionDataSource))]
        [XmlArrayItem(typeof(FtpConnectionDataSource))]
        [XmlArrayItem(typeof(GoogleDriveConnectionDataSource))]
        [XmlArrayItem(typeof(SQLiteConnectionDataSource))]
        public BaseConnectionDataSource[] DataSources
        {
            get { return new List<BaseConnectionDataSource>(DataSourceList).ToArray(); }
            set
            {
                DataSourceList.Clear();
                foreach (BaseConnectionDataSource dataSource in value)
                {
                    DataSourceList.Add(dataSource);
                }
            }
        }
    }
}
