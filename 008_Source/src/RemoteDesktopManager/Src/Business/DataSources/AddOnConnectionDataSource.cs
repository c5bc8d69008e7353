/*
 * Presents a connection data source whose storage is handed to an installed add-on, chosen by
 * AddOnID and configured by a Properties string. The add-on is looked up on first use and cached.
 * It is then asked to create a session data source from this source's ID and properties, which is
 * also cached until Properties changes. Connections travel to and from that session as serialized
 * strings, converted through SerializationManager. When no matching add-on exists, the members
 * that need it fall back: generic images and name, no connections, and a false or null result for
 * writes.
 */
using Core.Graphics;
using Daldevel.RemoteDesktopManager.Managers;
using RemoteDesktopManager.AddOn;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using DN = Daldevel;
using RDMRes = Daldevel.RemoteDesktopManager.Properties.Resources;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    [Serializable()]
    public class AddOnConnectionDataSource : BaseConnectionDataSource
    {
        /// <summary>
        /// Cached add-on resolved from AddOnID. It stays null while no add-on matches, so the
        /// lookup is repeated on each access until one is found.
        /// </summary>
        private ISessionDataSourceAddOn addOn = null;
        private String properties = null;
        /// <summary>
        /// Session the add-on created for the current ID and properties. Setting Properties clears
        /// it, so the next use rebuilds it with the new value.
        /// </summary>
        private ISessionDataSource sessionDataSource = null;

        public AddOnConnectionDataSource()
        {
            // IsAddOn is excluded from XML, so this constructor is what sets it, including on
            // instances the serializer creates.
            IsAddOn = true;
        }

        public Guid AddOnID { get; set; }

        /// <summary>
        /// Add-on sources report no database version: the getter always returns 0, and the setter
        /// keeps nothing.
        /// </summary>
        [XmlIgnore]
        public override int DatabaseVersion
        {
            get
            {
                return 0;
            }
            set
            {
                
            }
        }

        public override DataSourceCategory DataSourceCategory
        {
            get
            {
                
                return DataSourceCategory.Database;
            }
        }

        public override DataSourceCategoryDetail DataSourceCategoryDetail
        {
            get
            {
                
                return DataSourceCategoryDetail.Generic;
            }
        }

        public override DataSourceType DataSourceType
        {
            get
            {
                return DataSourceType.AddOn;
            }
        }

        public override DataSourceUsage DataSourceUsage
        {
            get
            {
                return DataSourceUsage.Connection;
            }
        }

        public override IImage ImageLarge
        {
            get
            {
                // Falls back to the generic database image so the source can still be shown when
                // its add-on can't be found.
                if (AddOn == null)
                {
                    //Provider not found, the add-on maybe has been uninstalled?
                    return Image.ImageNamed(RDMRes.GenericDatabaseLarge);
                }
                else
                {
                    return AddOn.LargeImage;
                }
            }
        }

        public override IImage ImageSmall
        {
            get
            {
                if (AddOn == null)
                {
                    //Provider not found, the add-on maybe has been uninstalled?
                    return Image.ImageNamed(RDMRes.GenericDatabaseSmall);
                }
                else
                {
                    return AddOn.SmallImage;
                }
            }
        }

        [XmlIgnore]
        public Boolean IsAddOn { get; set; }

        public override Boolean IsReadOnly
        {
            get
            {
                // With no resolvable add-on there is no session to ask, so the source reports as
                // writable.
                if (DataSource == null)
                {
                    return false;
                }

                //UI is relying on the state of the DataSource to display the 'Save Connection' button
                return DataSource.IsReadOnly;
            }
            set
            {
                base.IsReadOnly = value;
            }
        }

        public override Boolean IsUpgradeRequired
        {
            get
            {
                return false;
            }
        }

        public String Properties
        {
            get
            {
                return this.properties;
            }
            set
            {
                //Make sure we invalidate the current data source.
                this.sessionDataSource = null;
                this.properties = value;
            }
        }

        public override string SubTypeValue
        {
            get
            {
                // The add-on's Guid, in its default hyphenated string form, serves as the sub-type
                // key.
                return this.AddOnID.ToString();
            }
        }
        
        public override String TypeName
        {
            get
            {
                if (AddOn == null)
                {
                    return "Unknow Add-on";
                }
                else
                {
                    return AddOn.Name;
                }
            }
        }

        private ISessionDataSourceAddOn AddOn
        {
            get
            {
                //no need to lock here
                if (this.addOn == null)
                {
                    // A failed lookup leaves the field null, so it is not cached.
                    this.addOn = DataSourceTypeManager.FindAddOn(AddOnID);
                }
                return this.addOn;
            }
        }

        private ISessionDataSource DataSource
        {
            get
            {
                if (AddOn == null)
                {
                    return null;
                }

                if (this.sessionDataSource == null)
                {
                    // Created lazily from this source's ID and the raw properties string. Later
                    // reads of DataSource return this same instance, so the several reads inside
                    // one method reach one session.
                    this.sessionDataSource = AddOn.CreateDataSource(this.ID, this.properties);
                }

                return this.sessionDataSource;
            }
        }

        public override void Assign(BaseConnectionDataSource dataSource)
        {
            base.Assign(dataSource);

            AddOnConnectionDataSource addonConnectionDataSource = dataSource as AddOnConnectionDataSource;

            // Only add-on sources carry AddOnID and Properties, so any other type gets just the
            // base assignment.
            if (addonConnectionDataSource == null)
            {
                return;
            }

            // Setting Properties on the argument also drops that object's cached session.
            addonConnectionDataSource.Properties = this.Properties;
            addonConnectionDataSource.AddOnID = this.AddOnID;
        }

        public override Boolean DeleteConnection(DN.RemoteDesktopManager.Business.Connection connection)
        {
            // A missing add-on or a null connection counts as not deleted. Otherwise only the
            // connection's ID is passed to the add-on.
            if (DataSource == null ||
                connection == null)
            {
                return false;
            }



            return DataSource.DeleteConnection(connection.ID);
        }

        public override DN.RemoteDesktopManager.Business.Connection[] GetConnections()
        {
            if (DataSource == null)
            {
                // With no add-on, the method returns an empty array rather than null, so callers
                // can iterate the result without a check.
                return new DN.RemoteDesktopManager.Business.Connection[0];
            }

            string[] connectionsData = DataSource.GetConnections();

            List<DN.RemoteDesktopManager.Business.Connection> connections = new List<DN.RemoteDesktopManager.Business.Connection>();

            foreach (String connectionData in connectionsData)
            {
                DN.RemoteDesktopManager.Business.Connection connection = SerializationManager.LoadObjectFromString(connectionData, typeof(DN.RemoteDesktopManager.Business.Connection), false, null) as DN.RemoteDesktopManager.Business.Connection;

                // Entries that don't yield a Connection are skipped instead of failing the whole
                // load. For example, three strings with one unusable give two connections.
                if (connection != null)
                {
                    connections.Add(connection);
                }
            }

            return connections.ToArray();
        }

        public override Boolean? SaveConnection(DN.RemoteDesktopManager.Business.Connection connection)
        {
            // Null, rather than false, means nothing was attempted. Otherwise the add-on's own
            // result is returned.
            if (connection == null || DataSource == null)
            {
                return null;
            }

            // The add-on receives the connection as a string, keyed by its ID. This is the same
            // form GetConnections deserializes when reading back.
            String connectionData = SerializationManager.SaveObjectToString(connection);

            return DataSource.SaveConnection(connection.ID, connectionData);
        }
    }
}
