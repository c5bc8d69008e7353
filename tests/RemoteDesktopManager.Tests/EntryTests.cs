using System;
using System.IO;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Xunit;

namespace RemoteDesktopManager.Tests
{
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
    }
}
