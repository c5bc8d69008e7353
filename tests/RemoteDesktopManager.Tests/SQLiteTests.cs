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
    public class SQLiteTests
    {
        public SQLiteTests()
        {
            CoreServices.Initialize();
            ServiceContainer.Register(typeof(IUIService), new ConsoleUIService(new StringReader(string.Empty), TextWriter.Null));
            ServiceContainer.Register(typeof(IApplicationService), new Application());
        }

        private sealed class Application : IApplicationService
        {
            public string ServiceName => "Application";

            public bool IsRemoteDesktopManager => true;

            public bool IsVault => false;

            public string ApplicationName => "Remote Desktop Manager";

            public string Version => "1.0";

            public ApplicationSource ClientApplication => ApplicationSource.RemoteDesktopManager;

            public ApplicationPlatform ClientPlatform => ApplicationPlatform.Android;
        }

        private static string TempDatabase()
        {
            var folder = Path.Combine(Path.GetTempPath(), "rdm-sqlite-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, "entries.db");
        }

        private static SQLiteConnectionDataSource Select(string file)
        {
            var ds = new SQLiteConnectionDataSource { ID = Guid.NewGuid(), Name = "Local", DatabasePath = file };
            OptionManager.Options.DataSourceList.Clear();
            OptionManager.Options.DataSourceList.Add(ds);
            ConnectionManager.DataSource = ds;
            Assert.True(DataSourceManager.UpgradeDatabase());
            Assert.True(ConnectionManager.RefreshConnections());
            return ds;
        }

        [Fact]
        public void NewFileGetsItsSchemaAndKeepsEntries()
        {
            var file = TempDatabase();
            var ds = Select(file);
            Assert.True(File.Exists(file));
            Assert.False(ds.IsUpgradeRequired);
            Assert.Equal(1, ds.DatabaseVersion);

            var office = ConnectionManager.CreateGroupConnection("Office");
            office.Name = "Office";
            ConnectionManager.AddConnection(ds, office);
            var rdp = ConnectionManager.CreateConnectionInstance(ConnectionType.RDPConfigured);
            rdp.Name = "Server";
            rdp.Host = "10.0.0.1";
            rdp.Group = "Office";
            ConnectionManager.AddConnection(ds, rdp);
            var ssh = ConnectionManager.CreateConnectionInstance(ConnectionType.SSH);
            ssh.Name = "Router";
            ConnectionManager.AddConnection(ds, ssh);

            rdp.Host = "10.0.0.3";
            ConnectionManager.SaveConnection(ds, rdp);
            Assert.True(ConnectionManager.DeleteConnection(ds, ssh));

            Select(file);
            Assert.Equal(new[] { "Office", "Server" }, ConnectionManager.Connections.Select(c => c.Name).OrderBy(n => n));
            var server = ConnectionManager.FindConnection(rdp.ID);
            Assert.Equal(new[] { "10.0.0.3", "Office" }, new[] { server.Host, server.Group });
            Assert.Equal(ConnectionType.RDPConfigured, server.ConnectionType);
            Assert.Null(ConnectionManager.FindConnection(ssh.ID));
        }
    }
}
