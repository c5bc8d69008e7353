using System;
using System.IO;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Xunit;

namespace RemoteDesktopManager.Tests
{
    [Collection("ConnectionManager")]
    public class EntryServiceTests
    {
        private readonly StringWriter output = new StringWriter();

        public EntryServiceTests()
        {
            OpenTests.UseXmlDataSource(new StringReader(string.Empty), output);
            ServiceContainer.Register(typeof(IConnectionService), new ConnectionService());
            ServiceContainer.Register(typeof(IGroupConnectionService), new GroupConnectionService());
            ServiceContainer.Register(typeof(IMRUService), new MRUService());
        }

        private static Connection Add(ConnectionType type, string name, string group = null)
        {
            var entry = ConnectionManager.CreateConnectionInstance(type);
            entry.Name = name;
            entry.Group = group;
            ConnectionManager.AddConnection(ConnectionManager.DataSource, entry);
            return entry;
        }

        [Fact]
        public void EntriesAreSavedListedFoundAndRemovedThroughTheService()
        {
            var service = (ConnectionService)Kernel.ConnectionService;
            var office = Add(ConnectionType.Group, "Office", "Office");
            var server = Add(ConnectionType.RDPConfigured, "Server", "Office");
            var router = Add(ConnectionType.SSHShell, "Router");

            Assert.Equal(new[] { "Office", "Router", "Server" }, service.Connections.Select(c => c.Name).OrderBy(n => n));
            Assert.Equal("Server", service.FindConnection(server.ID.ToString()).Name);
            Assert.Equal(new[] { office.ID }, service.Groups.Select(g => g.ID));
            Assert.Equal(new[] { server.ID }, service.FindConnectionsInGroup("Office").Where(c => c.IsSession).Select(c => c.ID));

            server.Host = "10.0.0.9";
            service.SaveConnection(service.DataSource, server);
            Assert.Equal("10.0.0.9", service.DataSource.GetConnections().Single(c => c.ID == server.ID).Host);

            Assert.True(service.DataSource.DeleteConnection(router));
            service.RemoveConnectionByID(router.ID);
            Assert.False(service.Exists(router.ID));
            Assert.DoesNotContain(router.ID, service.DataSource.GetConnections().Select(c => c.ID));
        }

        [Fact]
        public void GroupListsHoldTheFoldersAndTheOneToInclude()
        {
            Add(ConnectionType.Group, "Office", "Office");
            Add(ConnectionType.Group, "Vault", "Vault");
            Add(ConnectionType.Credential, "Admin", "Vault");
            var loose = new Connection { ConnectionType = ConnectionType.Group, Name = "New", Group = "New" };
            var groups = Kernel.ConnectionService.Groups;

            var service = ServiceContainer.Resolve<IGroupConnectionService>();
            Assert.Equal(new[] { "Office", "Vault" }, service.GetConnectionGroupList(Kernel.ConnectionService.Connections).Select(g => g.Name));
            Assert.Equal(new[] { "Vault" }, service.GetConnectionGroupList(Kernel.ConnectionService.Connections, true).Select(g => g.Name));
            Assert.Equal(new[] { "New", "Office", "Vault" }, service.GetAvailableGroups(groups, loose).Select(g => g.Name));
        }

        [Fact]
        public void OpeningAnEntryPutsItFirstInTheRecentList()
        {
            var server = Add(ConnectionType.SSHShell, "Server");
            var router = Add(ConnectionType.SSHShell, "Router");

            Kernel.ConnectionService.OpenConnection(router, OpenConnectionMode.Default);
            Kernel.ConnectionService.OpenConnection(server, OpenConnectionMode.Default);
            Kernel.ConnectionService.OpenConnection(router, OpenConnectionMode.Default);

            Assert.Equal(new[] { "Router", "Server" }, ((MRUService)Kernel.MRUService).MRU.Select(m => m.Connection.Name));
        }

        [Fact]
        public void AnOldDataSourceIsMigratedOnceOnLoad()
        {
            var file = Path.Combine(Path.GetTempPath(), "rdm-old-" + Guid.NewGuid().ToString("N"), "entries.xml");
            var ds = new XmlConnectionDataSource { ID = Guid.NewGuid(), Name = "Old", FileName = file };
            var root = new Connection { ConnectionType = ConnectionType.RootConnection, Name = "Root" };
            var folder = new Connection { ConnectionType = ConnectionType.Group, Name = "Office", Group = "\\Office\\" };
            Assert.True(ds.Initialize());
            ds.SaveConnection(root);
            ds.SaveConnection(folder);

            ConnectionManager.DataSource = ds;
            Assert.True(ConnectionManager.RefreshConnections());

            var saved = new XmlConnectionDataSource { FileName = file }.GetConnections();
            Assert.Equal("Office", saved.Single(c => c.ID == folder.ID).Group);
            Assert.Equal(1, saved.Single(c => c.ID == root.ID).Root.DataVersion);
            Assert.False(MigrationConnectionManager.MigrateDataSource(ds, RootConnectionManager.RootConnection, ConnectionManager.Connections));
        }

        [Fact]
        public void SQLiteDataSourceDescribesItsFile()
        {
            var file = SQLiteTests.TempDatabase();
            var ds = SQLiteTests.Select(file);

            var page = ds.Information.GetInformation();

            Assert.Contains(Path.GetFileName(file), page);
            Assert.Contains("SQLite: " + ds.DatabaseVersion, page);
        }

        [Theory]
        [InlineData("y", true)]
        [InlineData("n", false)]
        public void EventsRunBeforeAndAfterAnEntryOpens(string answer, bool opened)
        {
            OpenTests.UseXmlDataSource(new StringReader(answer), output);
            var mark = Path.Combine(Path.GetTempPath(), "rdm-event-" + Guid.NewGuid().ToString("N"));
            var entry = Add(ConnectionType.SSHShell, "Router");
            entry.Host = "router";
            entry.Events.BeforeConnectionPromptMessage = "Change window?";
            entry.Events.BeforeConnectEvent = new ConnectionEventInfo { EventType = ConnectionEventType.CommandLine, CommandLine = "echo $0 > " + mark, WaitForExit = true, Timeout = 10 };
            entry.Events.AfterConnectEvent = new ConnectionEventInfo { EventType = ConnectionEventType.Prompt, PromptMessage = "Logged in" };

            ConnectionManager.OpenConnection(entry, OpenConnectionMode.Default);

            Assert.Equal(opened, File.Exists(mark));
            Assert.Equal(opened, output.ToString().Contains("Open Router (SSHShell) router"));
            Assert.Equal(opened, output.ToString().Contains("Logged in"));
        }

        [Theory]
        [InlineData("Disabled", "", false)]
        [InlineData("Locked", "", false)]
        [InlineData("Warning", "cancel", false)]
        [InlineData("Warning", "ok", true)]
        [InlineData("#EXPIRED#", "", false)]
        [InlineData("Review", "", true)]
        public void AnEntryOpensOnlyWhenItsStatusAllowsIt(string status, string answer, bool opened)
        {
            OpenTests.UseXmlDataSource(new StringReader(answer), output);
            var entry = Add(ConnectionType.SSHShell, "Router");
            entry.Host = "router";
            entry.Status = status;
            entry.StatusLockedBy = "someone else";

            ConnectionManager.OpenConnection(entry, OpenConnectionMode.Default);

            Assert.True(opened == output.ToString().Contains("Open Router (SSHShell)"), output.ToString());
        }
    }
}
