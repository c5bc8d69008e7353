using System;
using System.IO;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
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
            entry.Host = "127.0.0.1";
            entry.HostPort = OpenTests.AnsweringPort;
            entry.Events.BeforeConnectionPromptMessage = "Change window?";
            entry.Events.BeforeConnectEvent = new ConnectionEventInfo { EventType = ConnectionEventType.CommandLine, CommandLine = "echo $0 > " + mark, WaitForExit = true, Timeout = 10 };
            entry.Events.AfterConnectEvent = new ConnectionEventInfo { EventType = ConnectionEventType.Prompt, PromptMessage = "Logged in" };

            ConnectionManager.OpenConnection(entry, OpenConnectionMode.Default);

            Assert.Equal(opened, File.Exists(mark));
            Assert.Equal(opened, output.ToString().Contains("Open Router (SSHShell) 127.0.0.1"));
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
            entry.Host = "127.0.0.1";
            entry.HostPort = OpenTests.AnsweringPort;
            entry.Status = status;
            entry.StatusLockedBy = "someone else";

            ConnectionManager.OpenConnection(entry, OpenConnectionMode.Default);

            Assert.True(opened == output.ToString().Contains("Open Router (SSHShell)"), output.ToString());
        }

        [Fact]
        public void AnOpenedEntryIsTrackedWithItsParentUntilClosed()
        {
            var server = Add(ConnectionType.SSHShell, "Server");
            server.Host = "server";
            var console = new Connection { ConnectionType = ConnectionType.SSHShell, Name = "Console", Host = "127.0.0.1", HostPort = OpenTests.AnsweringPort };
            server.AddChild(console);

            ConnectionManager.OpenConnection(console, OpenConnectionMode.Default);

            Assert.True(OpenedConnectionManager.IsOpened(console));
            Assert.True(OpenedConnectionManager.HasOpenedSubConnection(server));
            Assert.False(OpenedConnectionManager.IsOpened(server));
            Assert.Contains(console.ID, OpenedConnectionManager.OpenedConnections.Select(c => c.ID));

            OpenedConnectionManager.Close(SessionID.FromConnection(console));

            Assert.False(OpenedConnectionManager.IsOpened(console));
            Assert.False(OpenedConnectionManager.HasOpenedSubConnection(server));
        }

        [Fact]
        public void AUserOverrideIsReadBackAndGivesTheEntryItsCredentials()
        {
            var admin = Add(ConnectionType.Credential, "Admin");
            var server = Add(ConnectionType.SSHShell, "Server");
            ConnectionManager.DataSourceSettings.AllowUserSpecificSettings = true;
            var service = new ConnectionOverrideService();

            service.AddConnectionOverride(server, new BaseConnectionOverride { OverrideCredential = true, CredentialConnectionID = admin.ID.ToString() }, OverrideMode.Local);
            var saved = service.ConnectionUserOverridesSaverString;
            service.AddConnectionOverride(server, null, OverrideMode.Local);
            Assert.Equal(ConnectionSettingOverrideMode.None, service.GetOverrideMode(server));

            service.ConnectionUserOverridesSaverString = saved;
            Assert.Equal(ConnectionSettingOverrideMode.Local, service.GetOverrideMode(server));
            Assert.True(service.HasCredentialsOverride(server));
            service.ApplyOverride(server, OverrideMode.LocalThenGlobal);
            Assert.Equal(admin.ID.ToString(), server.CredentialConnectionID);
        }

        [Fact]
        public void ToDosAreSavedGivenAStatusAndHiddenOnceDeleted()
        {
            var ds = SQLiteTests.Select(SQLiteTests.TempDatabase());
            var rdp = ConnectionManager.CreateConnectionInstance(ConnectionType.RDPConfigured);
            rdp.Name = "Server";
            ConnectionManager.AddConnection(ds, rdp);
            var todo = TodoManager.NewTodoAdapter();
            todo.Todo.ConnectionID = rdp.ID;
            todo.Todo.Name = "Patch";

            TodoManager.SaveTodoAdapter(rdp, todo);
            TodoManager.AssignTodoStatus(rdp, todo, TodoStatus.Completed);

            var filter = new TodoFilter { ConnectionID = rdp.ID };
            var read = TodoManager.GetTodos(filter).Single();
            Assert.Equal(new object[] { "Patch", TodoStatus.Completed }, new object[] { read.Todo.Name, read.Status });
            TodoManager.AssignTodoStatus(rdp, read, TodoStatus.Deleted);
            Assert.Empty(TodoManager.GetTodos(filter));
            filter.IncludeDeleted = true;
            Assert.Equal(TodoStatus.Deleted, TodoManager.GetTodos(filter).Single().Status);
        }

        [Fact]
        public void AnEC2SynchronizerAddsThenMovesTheEntriesOfItsInstances()
        {
            var service = new SyncTypeService();
            var ec2 = service.Find(SyncConnectionType.EC2, null);
            Assert.Equal(new[] { ec2 }, service.Descriptors);
            Assert.Equal("SyncEC2", service.GetTypeID(SyncConnectionType.EC2, null));

            var listener = new System.Net.HttpListener();
            var port = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            port.Start();
            var url = "http://127.0.0.1:" + ((System.Net.IPEndPoint)port.LocalEndpoint).Port + "/";
            port.Stop();
            listener.Prefixes.Add(url);
            listener.Start();
            var instances = new[] { "<item><instanceId>i-1</instanceId><dnsName>web.example</dnsName><tagSet><item><key>Name</key><value>Web</value></item></tagSet></item>",
                "<item><instanceId>i-2</instanceId><dnsName></dnsName><privateIpAddress>10.0.0.2</privateIpAddress></item>" }.ToList();
            System.Threading.Tasks.Task.Run(() =>
            {
                while (listener.IsListening)
                {
                    var context = listener.GetContext();
                    var body = System.Text.Encoding.UTF8.GetBytes("<DescribeInstancesResponse xmlns=\"http://ec2.amazonaws.com/doc/2016-11-15/\"><reservationSet><item><instancesSet>"
                        + string.Concat(context.Request.Headers["Authorization"].StartsWith("AWS4-HMAC-SHA256 Credential=AK/") ? instances : new System.Collections.Generic.List<string>())
                        + "</instancesSet></item></reservationSet></DescribeInstancesResponse>");
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            });
            var previousActivity = Daldevel.Utils.Android.ApplicationUtils.CurrentActivity;
            Daldevel.Utils.Android.ApplicationUtils.SetCurrentActivity(new Android.Support.V4.App.FragmentActivity());
            try
            {
                var sync = Add(ConnectionType.Sync, "Cloud");
                sync.Sync = new SyncConnection { SyncType = SyncConnectionType.EC2, Region = "us-east-1", ServiceUrl = url, AccessKey = "AK", SecretKey = "SK", DestinationGroup = "Cloud", EntryMismatchDestinationGroup = "Gone" };

                SyncTypeManager.Synchronize(sync);
                Assert.Contains(Daldevel.RemoteDesktopManager.Properties.MsgResources.SynchronizationIsOnlySupportedInTheEnterpriseEdition, output.ToString());

                Synchronize(ec2, sync);
                Assert.Equal(new[] { "Cloud\\i-2\\10.0.0.2", "Cloud\\Web\\web.example" }, ConnectionManager.Connections.Where(c => c.CreationSource == sync.ID.ToString()).Select(c => c.Group + "\\" + c.Name + "\\" + c.Host).OrderBy(n => n.Length));

                instances.RemoveAt(0);
                Synchronize(ec2, sync);
                Assert.Equal(new[] { "Cloud\\i-2", "Gone\\Web" }, ConnectionManager.DataSource.GetConnections().Where(c => c.QuickConnectValue != null).Select(c => c.Group + "\\" + c.Name).OrderBy(n => n));
            }
            finally
            {
                listener.Stop();
                Daldevel.Utils.Android.ApplicationUtils.SetCurrentActivity(previousActivity);
            }
        }

        private static void Synchronize(SyncTypeDescriptor descriptor, Connection sync)
        {
            var result = new SyncConnectionResult(1, DataSourceManager.DataSourceID, RepositoryManager.RepositoryID);
            descriptor.Sync(result, sync);
            Assert.NotNull(SyncTypeManager.ProcessResult(result));
        }
    }
}
