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
    public class RDMSDataSourceTests : IClassFixture<TeamServerFixture>
    {
        private readonly TeamServer.TeamServer _server;

        public RDMSDataSourceTests(TeamServerFixture fixture)
        {
            _server = fixture.Server;
            CoreServices.Initialize();
            ServiceContainer.Register(typeof(IUIService), new ConsoleUIService(new StringReader(string.Empty), TextWriter.Null));
            ServiceContainer.Register(typeof(IApplicationService), new SQLiteTests.Application());
        }

        private string Url => $"http://127.0.0.1:{_server.Port}/";

        private RDMSConnectionDataSource Connect(string password)
        {
            var ds = new RDMSConnectionDataSource { ID = Guid.NewGuid(), Name = "Team", Server = Url, UserName = "admin", Password = password };
            OptionManager.Options.DataSourceList.Clear();
            OptionManager.Options.DataSourceList.Add(ds);
            ConnectionManager.DataSource = ds;
            return ds;
        }

        [Fact]
        public void ServerConfig_IsReadFromGetConfig_NoServerGivesNull()
        {
            var info = new RDMSClient(Url).GetServerInfo();
            Assert.NotNull(info);
            Assert.False(info.Failed);
            Assert.Equal(_server.DatabaseVersion, info.DatabaseVersion);
            Assert.Equal(TwoFactorUsageType.NA, info.TwoFactorUsageType);

            Assert.Null(new RDMSClient("http://127.0.0.1:1/").GetServerInfo());
        }

        private RDMSConnectionDataSource Select()
        {
            var ds = Connect("s3cret");
            Assert.Equal(ServerLoginResult.Successful, ds.Login(true));
            Assert.True(ConnectionManager.RefreshConnections());
            return ds;
        }

        [Fact]
        public void LogIn_WrongPasswordRefused()
        {
            Assert.Equal(ServerLoginResult.Successful, Connect("s3cret").Login(true));
            Assert.Throws<RDMSLoginException>(() => Connect("wrong").Login(true));
        }

        [Fact]
        public void EntriesSavedUpdatedAndDeletedOnTheServer()
        {
            var ds = Select();
            var rdp = ConnectionManager.CreateConnectionInstance(ConnectionType.RDPConfigured);
            rdp.Name = "Server";
            rdp.Host = "10.0.0.1";
            ConnectionManager.AddConnection(ds, rdp);
            var ssh = ConnectionManager.CreateConnectionInstance(ConnectionType.SSH);
            ssh.Name = "Router";
            ConnectionManager.AddConnection(ds, ssh);
            rdp.Host = "10.0.0.3";
            ConnectionManager.SaveConnection(ds, rdp);
            Assert.True(ConnectionManager.DeleteConnection(ds, ssh));

            Select();
            Assert.Equal("10.0.0.3", ConnectionManager.FindConnection(rdp.ID)?.Host);
            Assert.Null(ConnectionManager.FindConnection(ssh.ID));
        }

        [Fact]
        public void CheckOutAndIn_AttachmentUpAndDown()
        {
            var ds = Select();
            var rdp = ConnectionManager.CreateConnectionInstance(ConnectionType.RDPConfigured);
            rdp.Name = "Checked";
            ConnectionManager.AddConnection(ds, rdp);

            Assert.True(ds.State.CheckOut(rdp, "maintenance", null));
            Assert.Equal("maintenance", ds.State.GetCheckOut(rdp.ID.ToString())?.Comment);
            Assert.True(ds.State.CheckIn(rdp.ID));
            Assert.Null(ds.State.GetCheckOut(rdp.ID.ToString())?.Comment);

            var item = new AttachmentItem { ID = Guid.NewGuid(), ConnectionID = rdp.ID, Title = "Notes" };
            ds.Attachment.SaveAttachment(item, "notes.txt", System.Text.Encoding.UTF8.GetBytes("rack 4"));
            var listed = ds.Attachment.GetAttachments(rdp);
            Assert.Equal(new[] { "notes.txt" }, listed.Select(a => a.Filename));
            Assert.Equal("rack 4", System.Text.Encoding.UTF8.GetString(ds.Attachment.GetDocument(listed[0])));
            ds.Attachment.DeleteAttachment(listed[0]);
            Assert.Empty(ds.Attachment.GetAttachments(rdp));
        }

        [Fact]
        public void FeaturesFollowTheServersDatabaseVersion()
        {
            var security = Select().Security;
            Assert.True(security.IsHasAccessSupported);
            Assert.True(security.IsTransferRepositorySupported);
        }

        [Fact]
        public void OpeningLogWrittenAndRead_LogOff()
        {
            var ds = Select();
            var rdp = ConnectionManager.CreateConnectionInstance(ConnectionType.RDPConfigured);
            rdp.Name = "Logged";
            ConnectionManager.AddConnection(ds, rdp);

            ds.Log.LogConnectionOpened(new LogConnectionOpenedInfo(rdp, ds.ID.ToString(), null, "opened", "admin", Guid.NewGuid()));
            Assert.Equal(new[] { rdp.ID }, ds.Log.GetLog(new LogFilter { ConnectionID = rdp.ID }).Select(l => l.ConnectionID.GetValueOrDefault()));

            ds.Logoff();
            Assert.False(ds.IsLogged);
        }

        [Fact]
        public void RepositoriesListedAndSwitched()
        {
            ServiceContainer.Register(typeof(IRepositoryService), new RepositoryService());
            var ds = Select();
            var inDefault = ConnectionManager.CreateConnectionInstance(ConnectionType.RDPConfigured);
            inDefault.Name = "In default";
            ConnectionManager.AddConnection(ds, inDefault);

            var repositories = BusinessManager.RepositoryService;
            var lab = new RepositoryEntity { ID = Guid.NewGuid(), Name = "Lab" };
            Assert.Equal(SaveDataRowResult.Inserted, repositories.SaveRepository(lab));
            Assert.Equal(new[] { "Default", "Lab" }, repositories.GetAllRepositories().Select(r => r.Name).OrderBy(n => n));

            ServiceContainer.Register(typeof(IUIService), new ConsoleUIService(new StringReader("2"), TextWriter.Null));
            Assert.Equal(lab.ID, ds.SelectRepository()?.ID);
            try
            {
                ds.RepositoryID = RepositoryManager.RepositoryID = lab.ID.ToString();
                Assert.True(ConnectionManager.RefreshConnections());
                Assert.Equal(lab.ID.ToString(), ds.RepositoryID);
                Assert.Null(ConnectionManager.FindConnection(inDefault.ID));
                var inLab = ConnectionManager.CreateConnectionInstance(ConnectionType.SSH);
                inLab.Name = "In lab";
                ConnectionManager.AddConnection(ds, inLab);

                ds.RepositoryID = RepositoryManager.RepositoryID = RepositoryManager.DefaultRepositoryIDString;
                Assert.True(ConnectionManager.RefreshConnections());
                Assert.NotNull(ConnectionManager.FindConnection(inDefault.ID));
                Assert.Null(ConnectionManager.FindConnection(inLab.ID));
            }
            finally
            {
                RepositoryManager.RepositoryID = null;
            }
        }

        [Fact]
        public void UserAddedByTheAdministratorLogsInAsNoAdministrator()
        {
            var admin = Select();
            var bob = UserEntity.Create();
            bob.UserSecurity.Name = "bob";
            Assert.Equal(SaveDataRowResult.Inserted, admin.Security.SaveUser(bob, false, "b0b", null, null, default(SaveUserElement)));
            Assert.Contains(admin.Security.GetUsers(), u => u.UserSecurity.Name == "bob" && !u.UserSecurity.IsAdministrator);

            var ds = new RDMSConnectionDataSource { ID = Guid.NewGuid(), Name = "Team", Server = Url, UserName = "bob", Password = "b0b" };
            ConnectionManager.DataSource = ds;
            Assert.Equal(ServerLoginResult.Successful, ds.Login(true));
            Assert.False(ds.Security.GetUser().UserSecurity.IsAdministrator);
        }

        [Fact]
        public void ToDoSavedAndRead()
        {
            var ds = Select();
            var rdp = ConnectionManager.CreateConnectionInstance(ConnectionType.RDPConfigured);
            rdp.Name = "Patched";
            ConnectionManager.AddConnection(ds, rdp);

            ds.Todo.SaveTodo(new TodoEntity { ID = Guid.NewGuid(), ConnectionID = rdp.ID, Name = "Patch", Description = "KB 123" }, null);
            Assert.Equal(new[] { "Patch" }, ds.Todo.GetTodo(new TodoFilter { ConnectionID = rdp.ID }).Select(t => t.Todo.Name));
        }

        [Fact]
        public void ServerDown_LogInOffersOfflineMode()
        {
            var ds = Connect("s3cret");
            ds.Server = "http://127.0.0.1:1/";
            Assert.Throws<TryGoOfflineException>(() => ds.Login(true));
            Assert.False(ds.IsLogged);
        }

        [Fact]
        public void HandbookPageCreatedUpdatedAndDeleted()
        {
            var ds = Select();
            var rdp = ConnectionManager.CreateConnectionInstance(ConnectionType.RDPConfigured);
            rdp.Name = "Documented";
            ConnectionManager.AddConnection(ds, rdp);

            var page = new Daldevel.RemoteDesktopManager.Business.Connections.ConnectionHandbookPage { ConnectionID = rdp.ID, Title = "Setup", Content = "step 1" };
            ds.Handbook.CreateHandbookPage(page);
            var stored = ds.Handbook.GetHandbookPages(rdp).Single();
            stored.Title = "Setup v2";
            ds.Handbook.UpdateHandbookPage(stored);
            Assert.Equal("Setup", ds.Handbook.GetHandbookPagesHistory(rdp).Single().Title);
            ds.Handbook.DeleteHandbookPage(stored);
            Assert.Empty(ds.Handbook.GetHandbookPages(rdp));
        }
    }
}
