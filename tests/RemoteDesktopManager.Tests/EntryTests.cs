using System;
using System.IO;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Start;
using Xunit;

namespace RemoteDesktopManager.Tests
{
    [Collection("ConnectionManager")]
    public class EntryTests
    {
        public EntryTests()
        {
            CoreServices.Initialize();
        }

        private static string TempFile()
        {
            return Path.Combine(Path.GetTempPath(), "rdm-entries-" + Guid.NewGuid().ToString("N"), "entries.xml");
        }

        [Fact]
        public void XmlDataSourceKeepsEntriesInItsFile()
        {
            var file = TempFile();
            var ds = new XmlConnectionDataSource { Name = "Local", FileName = file };
            Assert.True(ds.Initialize());

            var rdp = new Connection { ID = Guid.NewGuid(), Name = "Server", ConnectionType = ConnectionType.RDPConfigured, Host = "10.0.0.1", Group = "Office" };
            var ssh = new Connection { ID = Guid.NewGuid(), Name = "Router", ConnectionType = ConnectionType.SSH, Host = "10.0.0.2" };
            Assert.False(ds.SaveConnection(rdp));
            Assert.False(ds.SaveConnection(ssh));
            rdp.Host = "10.0.0.3";
            Assert.True(ds.SaveConnection(rdp));
            Assert.True(File.Exists(file));

            var reloaded = new XmlConnectionDataSource { FileName = file }.GetConnections();
            Assert.Equal(new[] { "Router", "Server" }, reloaded.Select(c => c.Name).OrderBy(n => n));
            Assert.Equal("10.0.0.3", reloaded.Single(c => c.ID == rdp.ID).Host);

            Assert.True(ds.DeleteConnection(ssh));
            Assert.Equal("Server", new XmlConnectionDataSource { FileName = file }.GetConnections().Single().Name);
        }

        [Fact]
        public void RoyalTsFileIsReadAsReadOnlyEntries()
        {
            var file = Path.ChangeExtension(TempFile(), ".rtsx");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, "<RoyalDocument><RoyalFolder><Name>Lab</Name><RoyalRDSConnection><Name>DC</Name><URI>10.1.1.1</URI></RoyalRDSConnection></RoyalFolder></RoyalDocument>");

            var ds = new XmlConnectionDataSource { FileName = file };
            var entry = ds.GetConnections().Single();

            Assert.Equal(new[] { "DC", "10.1.1.1", "Lab" }, new[] { entry.Name, entry.Host, entry.Group });
            Assert.True(ds.IsReadOnly);
        }

        private static XmlConnectionDataSource SelectXmlDataSource(string file)
        {
            ServiceContainer.Register(typeof(IUIService), new ConsoleUIService(new StringReader(string.Empty), TextWriter.Null));
            ServiceContainer.Register(typeof(IApplicationService), new SQLiteTests.Application());
            var ds = new XmlConnectionDataSource { ID = Guid.NewGuid(), Name = "Local", FileName = file };
            OptionManager.Options.DataSourceList.Clear();
            OptionManager.Options.DataSourceList.Add(ds);
            ConnectionManager.DataSource = ds;
            Assert.True(ConnectionManager.RefreshConnections());
            Assert.Same(ds, ConnectionManager.DataSource);
            return ds;
        }

        [Fact]
        public void ConnectionManagerKeepsEntriesOfAnXmlDataSource()
        {
            var file = TempFile();
            var ds = SelectXmlDataSource(file);
            Assert.True(ConnectionManager.IsReadyOrOffline);

            var office = ConnectionManager.CreateGroupConnection("Office");
            office.Name = "Office";
            ConnectionManager.AddConnection(ds, office);
            var rdp = ConnectionManager.CreateConnectionInstance(ConnectionType.RDPConfigured);
            rdp.Name = "Server";
            rdp.Host = "10.0.0.1";
            ConnectionManager.AddConnection(ds, rdp);
            var ssh = ConnectionManager.CreateConnectionInstance(ConnectionType.SSH);
            ssh.Name = "Router";
            ConnectionManager.AddConnection(ds, ssh);
            var note = ConnectionManager.CreateConnectionInstance(ConnectionType.DataEntry);
            note.Name = "Wifi";
            ConnectionManager.AddConnection(ds, note);

            Assert.Same(rdp, ConnectionManager.FindConnection(rdp.ID.ToString()));
            Assert.Equal(2, ConnectionManager.SessionCount);

            rdp.Group = "Office";
            rdp.HostUserName = "admin";
            ConnectionManager.SaveConnection(ds, rdp);
            var lab = ConnectionManager.CreateGroupConnection("Office\\Lab");
            lab.Name = "Lab";
            ConnectionManager.AddConnection(ds, lab);
            Assert.Same(lab, ConnectionManager.FindConnectionGroup("Office\\Lab"));
            Assert.Equal("Office", ConnectionManager.FindParentGroup(lab.GroupMain));
            Assert.Equal(new[] { "Office", "Server" }, ConnectionManager.FindConnectionsInGroup("Office").Select(c => c.Name).OrderBy(n => n));

            Assert.True(ConnectionManager.DeleteConnection(ds, ssh));
            Assert.Null(ConnectionManager.FindConnection(ssh.ID));

            var reloaded = SelectXmlDataSource(file);
            Assert.Equal(new[] { "Lab", "Office", "Server", "Wifi" }, ConnectionManager.Connections.Select(c => c.Name).OrderBy(n => n));
            Assert.Equal(new[] { "Office", "admin" }, new[] { ConnectionManager.FindConnection(rdp.ID).Group, ConnectionManager.FindConnection(rdp.ID).HostUserName });
            Assert.Equal(ConnectionType.DataEntry, ConnectionManager.FindConnection(note.ID).ConnectionType);
        }

        [Fact]
        public void AddingAnEntryTwiceKeepsOneCopy()
        {
            var file = TempFile();
            var ds = SelectXmlDataSource(file);
            var rdp = ConnectionManager.CreateConnectionInstance(ConnectionType.RDPConfigured);
            rdp.Name = "Server";
            ConnectionManager.AddConnection(ds, rdp);
            ConnectionManager.AddConnection(ds, rdp);

            Assert.Single(ConnectionManager.Connections, c => c.ID == rdp.ID);
            Assert.Single(new XmlConnectionDataSource { FileName = file }.GetConnections(), c => c.ID == rdp.ID);
        }
    }
}
