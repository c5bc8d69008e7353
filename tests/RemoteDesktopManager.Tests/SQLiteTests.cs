using System;
using System.IO;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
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

        internal sealed class Application : IApplicationService
        {
            public string ServiceName => "Application";

            public bool IsRemoteDesktopManager => true;

            public bool IsVault => false;

            public string ApplicationName => "Remote Desktop Manager";

            public string Version => "1.0";

            public bool IsInternetConnected => true;

            public string RunningSinceText => "0 s";

            public ApplicationSource ClientApplication => ApplicationSource.RemoteDesktopManager;

            public ApplicationPlatform ClientPlatform => ApplicationPlatform.Android;

            public Core.Graphics.IImage ApplicationLarge => null;
        }

        internal static string TempDatabase()
        {
            var folder = Path.Combine(Path.GetTempPath(), "rdm-sqlite-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, "entries.db");
        }

        internal static SQLiteConnectionDataSource Select(string file)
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

        [Fact]
        public void AttachmentsAreKeptWithTheirEntry()
        {
            var file = TempDatabase();
            var ds = Select(file);
            var rdp = ConnectionManager.CreateConnectionInstance(ConnectionType.RDPConfigured);
            rdp.Name = "Server";
            ConnectionManager.AddConnection(ds, rdp);
            var source = Path.Combine(Path.GetDirectoryName(file), "notes.txt");
            File.WriteAllText(source, "rack 4, slot 2");

            var item = new AttachmentItem { ID = Guid.NewGuid(), ConnectionID = rdp.ID, Title = "Notes" };
            ds.Attachment.SaveAttachment(item, source);
            Assert.NotEqual(File.ReadAllBytes(source), ReadStoredDocument(ds, item.ID));

            var listed = Select(file).Attachment.GetAttachments(rdp);
            Assert.Equal(new[] { "notes.txt" }, listed.Select(a => a.FileName));
            Assert.Equal("rack 4, slot 2", System.Text.Encoding.UTF8.GetString(ds.Attachment.GetDocument(listed[0])));

            ds.Attachment.DeleteAttachment(listed[0]);
            Assert.Empty(ds.Attachment.GetAttachments(rdp));
        }

        [Fact]
        public void HandbookPagesAreReadBackUpdatedAndDeleted()
        {
            var file = TempDatabase();
            var ds = Select(file);
            var rdp = ConnectionManager.CreateConnectionInstance(ConnectionType.RDPConfigured);
            rdp.Name = "Server";
            ConnectionManager.AddConnection(ds, rdp);

            var page = new Daldevel.RemoteDesktopManager.Business.Connections.ConnectionHandbookPage { ID = Guid.NewGuid(), ConnectionID = rdp.ID, Name = "Setup", Data = "Install the agent", SortPriority = 2, Default = true, CreationDate = DateTime.Now, ModifiedDate = DateTime.Now };
            ds.Handbook.CreateHandbookPage(page);
            page.Data = "Install the agent, then reboot";
            ds.Handbook.UpdateHandbookPage(page);

            var read = Select(file).Handbook.GetHandbookPages(rdp).Single();
            Assert.Equal(new object[] { page.ID, rdp.ID, "Setup", "Install the agent, then reboot", 2, true }, new object[] { read.ID, read.ConnectionID, read.Name, read.Data, read.SortPriority, read.Default });

            ds.Handbook.DeleteHandbookPage(read);
            Assert.Empty(ds.Handbook.GetHandbookPages(rdp));
        }

        [Fact]
        public void OpeningAndClosingAnEntryIsLoggedAndReadBackFiltered()
        {
            var ds = Select(TempDatabase());
            var rdp = ConnectionManager.CreateConnectionInstance(ConnectionType.RDPConfigured);
            rdp.Name = "Server";
            rdp.Group = "Office";
            ConnectionManager.AddConnection(ds, rdp);
            var ssh = ConnectionManager.CreateConnectionInstance(ConnectionType.SSH);
            ssh.Name = "Router";
            ConnectionManager.AddConnection(ds, ssh);

            var opened = new LogConnectionOpenedInfo(rdp, ds.ID.ToString(), null, "Opened", "admin", Guid.NewGuid()) { SupportClose = true };
            LogManager.LogConnectionOpened(opened, false);
            LogManager.LogConnectionOpened(new LogConnectionOpenedInfo(ssh, ds.ID.ToString(), null, "Opened", "root", Guid.NewGuid()), false);
            LogManager.LogConnectionClosed(new LogConnectionClosedInfo { ResultID = opened.ResultID.ToString(), EndDateTime = DateTime.Now, ClosePrompt = "done" }, false);

            var log = ds.Log.GetLog(new LogFilter { ConnectionID = rdp.ID }).Single();
            Assert.Equal(new object[] { "Server", "Office", "admin", "done" }, new object[] { log.ConnectionName, log.GroupName, log.ConnectionUsername, log.ClosePrompt });
            Assert.NotNull(log.EndDateTime);
            Assert.Equal(new[] { "Router" }, ds.Log.GetLog(new LogFilter { ConnectionName = "Router" }).Select(l => l.ConnectionName));
        }

        [Fact]
        public void SavingOverAnEntryKeepsItsPreviousVersion()
        {
            var ds = Select(TempDatabase());
            var rdp = ConnectionManager.CreateConnectionInstance(ConnectionType.RDPConfigured);
            rdp.Name = "Server";
            rdp.Host = "10.0.0.1";
            ConnectionManager.AddConnection(ds, rdp);
            rdp.Host = "10.0.0.2";
            ConnectionManager.SaveConnection(ds, rdp);

            var version = ds.Log.GetHistory(rdp.ID).Single();
            Assert.Contains("10.0.0.1", ds.Log.GetHistoryData(rdp.ID, version.ID));

            Assert.True(ConnectionManager.DeleteConnection(ds, rdp));
            Assert.Equal(rdp.ID, ds.Log.GetHistoryDeleted().Single().ConnectionID);

            // emptying the history of deleted entries removes it
            ds.Log.DeleteHistory();
            Assert.Empty(ds.Log.GetHistoryDeleted());
        }

        [Fact]
        public void AFileThatIsNotADatabaseIsRefusedAndLeftAlone()
        {
            var file = TempDatabase();
            const string text = "these are not the tables you are looking for, not at all";
            File.WriteAllText(file, text);
            var ds = new SQLiteConnectionDataSource { ID = Guid.NewGuid(), Name = "Local", DatabasePath = file };
            OptionManager.Options.DataSourceList.Clear();
            OptionManager.Options.DataSourceList.Add(ds);
            ConnectionManager.DataSource = ds;

            // the load error goes to the application's error path; the data source is not loaded
            ConnectionManager.RefreshConnections();
            Assert.False(ConnectionManager.IsReady);
            Assert.Equal(text, File.ReadAllText(file));
        }

        private static byte[] ReadStoredDocument(SQLiteConnectionDataSource ds, Guid id)
        {
            return ds.ExecuteScalar<byte[]>("SELECT [Document] FROM [Attachment] WHERE [ID] = @id", ds.CreateParameter("@id", ds.GetGuidValue(id)));
        }

        [Fact]
        public void TodoIsReadBackUpdatedAndDeletedWithItsEntry()
        {
            var schema = TempDatabase();
            var ds = Select(schema);
            var rdp = ConnectionManager.CreateConnectionInstance(ConnectionType.RDPConfigured);
            rdp.Name = "Server";
            ConnectionManager.AddConnection(ds, rdp);
            var todo = new TodoEntity { ID = Guid.NewGuid(), ConnectionID = rdp.ID, Name = "Patch", Priority = 2 };
            var user = new TodoUsersEntity { ID = Guid.NewGuid(), TodoID = todo.ID, ConnectionID = rdp.ID, Comment = "tonight", Status = TodoStatus.Open };
            ds.Todo.SaveTodo(todo, user);
            ds.Todo.SaveTodoUsers(user);

            var read = Select(schema).Todo.GetTodo(new TodoFilter { ConnectionID = rdp.ID }).Single();
            Assert.Equal(new object[] { "Patch", 2, "tonight", TodoStatus.Open }, new object[] { read.Todo.Name, read.Todo.Priority, read.TodoUsers[0].Comment, read.TodoUsers[0].Status });

            user.Status = TodoStatus.Completed;
            ConnectionManager.DataSource.Todo.SaveTodoUsers(user);
            var filter = new TodoFilter { ConnectionID = rdp.ID, Status = new[] { TodoStatus.Completed } };
            Assert.Equal(new[] { todo.ID }, ConnectionManager.DataSource.Todo.GetTodo(filter).Select(t => t.Todo.ID));
            Assert.True(ConnectionManager.DeleteConnection(ConnectionManager.DataSource, ConnectionManager.FindConnection(rdp.ID)));
            Assert.Empty(ConnectionManager.DataSource.Todo.GetTodo(new TodoFilter { TodoID = todo.ID }));
        }
}
}
