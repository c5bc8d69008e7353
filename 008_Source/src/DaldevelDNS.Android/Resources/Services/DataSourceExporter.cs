/*
 * Wraps a bindable list of data sources so XmlSerializer can write and read it as an array of
 * concrete data source types.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Client.Model
{
    [Serializable]
    public class DataSourceExporter
    {
        private readonly SortableBindingList<BaseConnectionDataSource> dataSourceList = new SortableBindingList<BaseConnectionDataSource>();

        /// <summary>
        /// Kept out of XML because serialization goes through the DataSources array instead of this
        /// list.
        /// </summary>
        [XmlIgnore]
        public SortableBindingList<BaseConnectionDataSource> DataSourceList => dataSourceList;

        /// <summary>
        /// Each attribute names a concrete subclass so XmlSerializer can write and read that
        /// derived type; a subclass missing from this set cannot be serialized through this
        /// property.
        /// </summary>
        [XmlArrayItem(typeof(SQLServerConnectionDataSource))]
        [XmlArrayItem(typeof(XmlConnectionDataSource))]
        [XmlArrayItem(typeof(RDMOConnectionDataSource))]
        [XmlArrayItem(typeof(DaldevelOnlineDriveConnectionDataSource))]
        [XmlArrayItem(typeof(WebDavConnectionDataSource))]
        [XmlArrayItem(typeof(MySQLConnectionDataSource))]
        [XmlArrayItem(typeof(RDMSConnectionDataSource))]
        [XmlArrayItem(typeof(DropBoxConnectionDataSource))]
        [XmlArrayItem(typeof(AddOnConnectionDataSource))]
        [XmlArrayItem(typeof(MariaDBConnectionDataSource))]
        [XmlArrayItem(typeof(S3ConnectionDataSource))]
        [XmlArrayItem(typeof(FtpConnectionDataSource))]
        [XmlArrayItem(typeof(GoogleDriveConnectionDataSource))]
        [XmlArrayItem(typeof(SFTPConnectionDataSource))]
        public BaseConnectionDataSource[] DataSources
        {
            // Returns a fresh copy on every call, so changing the returned array leaves the list
            // untouched.
            get { return new List<BaseConnectionDataSource>(DataSourceList).ToArray(); }
            set
            {
                // Replaces the list contents instead of appending; a null value throws in the loop
                // after the list has already been cleared.
                DataSourceList.Clear();
                foreach (BaseConnectionDataSource dataSource in value)
                {
                    DataSourceList.Add(dataSource);
                }
            }
        }
    }
}
