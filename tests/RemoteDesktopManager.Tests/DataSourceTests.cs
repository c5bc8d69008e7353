using System;
using System.IO;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Options;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Start;
using Xunit;

namespace RemoteDesktopManager.Tests
{
    [Collection("ConnectionManager")]
    public class DataSourceTests
    {
        public DataSourceTests()
        {
            CoreServices.Initialize();
            ServiceContainer.Register(typeof(IUIService), new ConsoleUIService(new StringReader(string.Empty), TextWriter.Null));
            ServiceContainer.Register(typeof(IApplicationService), new SQLiteTests.Application());
            OptionManager.ApplyImportedOptions(new Option());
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

        // A team data source: its entries in an XML file, each user's private vault kept by its security part as a server keeps it.
        private class TeamXmlDataSource : XmlConnectionDataSource
        {
            public TeamXmlDataSource()
            {
                PrivateVaultConnectionType = PrivateVaultConnectionType.SharedOnServer;
            }

            public string VaultContent => ((VaultSecurity)Security).Content;

            protected override SecuritySubDataSource CreateSecuritySubDataSource()
            {
                return new VaultSecurity(this);
            }

            private class VaultSecurity : SecuritySubDataSource
            {
                private int version;

                public VaultSecurity(BaseConnectionDataSource parent) : base(parent)
                {
                }

                public string Content { get; private set; }

                public override bool IsPrivateVaultSupported => true;

                public override string GetPrivateConnectionCacheID() => version.ToString();

                public override string GetPrivateConnections() => Content;

                public override bool SavePersonalConnections(string content)
                {
                    Content = content;
                    version++;
                    return true;
                }
            }
        }

        [Fact]
        public void PrivateVaultEntriesStayApartAndResolveAsCredentials()
        {
            var file = Path.Combine(Path.GetTempPath(), "rdm-ds-" + Guid.NewGuid().ToString("N"), "team.xml");
            var team = new TeamXmlDataSource { ID = Guid.NewGuid(), Name = "Team", FileName = file };
            Assert.True(team.Initialize());
            OptionManager.Options.DataSourceList.Add(team);
            Assert.True(DataSourceManager.SelectDataSource(team.ID));
            Assert.True(ConnectionManager.RefreshConnections());
            SecurityManager.UserInfoID = Guid.NewGuid();
            try
            {
                var vault = PrivateConnectionManager.PrivateDataSource;
                Assert.IsType<PrivateVaultXmlConnectionDataSource>(vault);
                var mine = new Connection { ID = Guid.NewGuid(), Name = "My admin", ConnectionType = ConnectionType.Credential };
                vault.SaveConnection(mine);
                var shared = new Connection { ID = Guid.NewGuid(), Name = "Server", ConnectionType = ConnectionType.RDPConfigured, CredentialConnectionID = mine.ID.ToString() };
                ConnectionManager.SaveConnection(team, shared);

                // the shared file holds only the shared entry; the vault is stored encrypted with the user's id
                Assert.Equal(new[] { "Server" }, new XmlConnectionDataSource { FileName = file }.GetConnections().Where(c => !c.IsRoot).Select(c => c.Name));
                Assert.DoesNotContain("My admin", team.VaultContent);
                var entry = PrivateConnectionManager.Connections.Single();
                Assert.Equal("My admin", entry.Name);
                Assert.True(entry.IsPrivate);

                // the shared entry's credential id is found in the private vault
                Assert.Same(entry, ConnectionManager.FindConnection(new Guid(shared.CredentialConnectionID)));
            }
            finally
            {
                SecurityManager.UserInfoID = null;
            }
        }

        [Fact]
        public void ProfilesAreTimedAndListedOnlyAtTheProfilingLevel()
        {
            var output = new StringWriter();
            ServiceContainer.Register(typeof(IUIService), new ConsoleUIService(new StringReader(string.Empty), output));
            var profiles = new ProfileService();

            profiles.StartProfile("off");
            profiles.ShowProfiles();
            Assert.Equal(string.Empty, output.ToString());

            OptionManager.Options.DebugLevel = (int)DebugLevel.Profiling;
            profiles.StartProfile("load");
            profiles.StopProfile("load", false);
            profiles.ShowProfiles();
            Assert.Matches(@"load : \d+ ms", output.ToString());
            Assert.DoesNotContain("off", output.ToString());
        }
    }
}
