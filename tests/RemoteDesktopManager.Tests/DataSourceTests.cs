using System;
using System.IO;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Options;
using Daldevel.RemoteDesktopManager.Managers;
using Xunit;

namespace RemoteDesktopManager.Tests
{
    public class DataSourceTests
    {
        public DataSourceTests()
        {
            CoreServices.Initialize();
            OptionManager.Options = new Option();
        }

        private static XmlConnectionDataSource AddXmlDataSource(string name)
        {
            var file = Path.Combine(Path.GetTempPath(), "rdm-ds-" + Guid.NewGuid().ToString("N"), "entries.xml");
            var ds = new XmlConnectionDataSource { ID = Guid.NewGuid(), Name = name, FileName = file };
            Assert.True(ds.Initialize());
            OptionManager.Options.DataSourceList.Add(ds);
            return ds;
        }

        [Fact]
        public void SelectedXmlDataSourceIsTheOneConnectionManagerUses()
        {
            AddXmlDataSource("First");
            var ds = AddXmlDataSource("Second");
            ds.SaveConnection(new Connection { ID = Guid.NewGuid(), Name = "Server", ConnectionType = ConnectionType.RDPConfigured, Host = "10.0.0.1" });
            BaseConnectionDataSource changed = null;
            EventHandler handler = (s, e) => changed = (BaseConnectionDataSource)s;
            DataSourceManager.DataSourceChanged += handler;
            try
            {
                Assert.True(DataSourceManager.SelectDataSource(ds.ID));
            }
            finally
            {
                DataSourceManager.DataSourceChanged -= handler;
            }

            Assert.Same(ds, ConnectionManager.DataSource);
            Assert.Same(ds, changed);
            Assert.Equal(ds.ID, OptionManager.Options.LastDataSourceGuid);
            Assert.Equal(ds.ID.ToString(), DataSourceManager.DataSourceID);
            ConnectionManager.SaveConnection(DataSourceManager.DataSource, new Connection { ID = Guid.NewGuid(), Name = "Router", ConnectionType = ConnectionType.SSH, Host = "10.0.0.2" });
            var names = new XmlConnectionDataSource { FileName = ds.FileName }.GetConnections().Select(c => c.Name).OrderBy(n => n);
            Assert.Equal(new[] { "Router", "Server" }, names);
        }

        [Fact]
        public void UnknownDataSourcesAreRefusedAndLookupsFallBack()
        {
            var ds = AddXmlDataSource("Only");
            Assert.True(DataSourceManager.SelectDataSource(ds.ID));

            Assert.False(DataSourceManager.SelectDataSource(Guid.NewGuid()));
            Assert.Same(ds, DataSourceManager.DataSource);
            Assert.Equal(-1, DataSourceManager.DeleteConnectionDataSource(Guid.NewGuid().ToString()));
            Assert.Equal(-1, DataSourceManager.DeleteConnectionDataSource(null));

            // a data source without its own DBID is found, and named, by its ID
            Assert.Same(ds, DataSourceManager.FindDataSourceByDBID(ds.ID.ToString().ToUpperInvariant()));
            Assert.Equal(ds.ID.ToString(), DataSourceManager.DBID);
            ds.DBID = "DB-1";
            Assert.Same(ds, DataSourceManager.FindDataSourceByDBID("db-1"));
            Assert.Equal("DB-1", DataSourceManager.DBID);

            Assert.Equal(0, DataSourceManager.DeleteConnectionDataSource(ds.ID.ToString()));
            Assert.Empty(OptionManager.Options.DataSourceList);
        }

        [Fact]
        public void DuplicateDataSourceIdsAreRenewedOnMigration()
        {
            var id = Guid.NewGuid();
            var list = new SortableBindingList<BaseConnectionDataSource>
            {
                new XmlConnectionDataSource { ID = id, Name = "A" },
                new XmlConnectionDataSource { ID = id, Name = "B" },
            };

            DataSourceManager.MigrateDataSources(list);

            Assert.NotEqual(list[0].ID, list[1].ID);
            Assert.DoesNotContain(list, d => d.ID == id);
        }
    }
}
