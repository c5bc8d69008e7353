using System;
using System.Linq;
using System.Net;
using System.Text;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connections;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.Server.ApiWrapper;
using Xunit;

namespace RemoteDesktopManager.Tests
{
    public class TeamServerTests : IClassFixture<TeamServerFixture>
    {
        private readonly TeamServer.TeamServer _server;
        private readonly RDMSWebClient _admin;

        public TeamServerTests(TeamServerFixture fixture)
        {
            _server = fixture.Server;
            _admin = LogIn(_server, "admin", "s3cret");
        }

        private static RDMSWebClient LogIn(TeamServer.TeamServer server, string user, string password)
        {
            var client = new RDMSWebClient($"http://127.0.0.1:{server.Port}/") { SupportsNewDataSourceSettingsAPI = true };
            var info = client.LoginRsa(user, new RDMOLoginParameters { Password = password, RepositoryID = "Private" });
            Assert.Equal(SaveResult.OK, info.Result);
            return client;
        }

        private RDMSWebClient NewUser(string name, bool administrator = false)
        {
            var user = new UserEntity { UserSecurity = new UserSecurityEntity { Name = name, IsAdministrator = administrator }, UserAccount = new UserAccountEntity() };
            Assert.Equal(SaveResult.OK, _admin.AddUser(user, name + "-pw").Result);
            return LogIn(_server, name, name + "-pw");
        }

        private Guid NewEntry(string name, string data = "<Connection/>")
        {
            var id = Guid.NewGuid();
            Assert.Equal(SaveResult.OK, _admin.SaveConnection(new ConnectionInfoEntity { ID = id, Name = name, Data = data }).Result);
            return id;
        }

        private static HttpStatusCode Status(Action call)
        {
            var e = Assert.Throws<WebException>(call);
            return ((HttpWebResponse)e.Response).StatusCode;
        }

        [Fact]
        public void LogIn_BothForms_WrongPasswordRefused_LogOff()
        {
            Assert.NotNull(_admin.SessionKey);
            _admin.KeepAlive();
            _admin.LogOut();
            Assert.Equal(HttpStatusCode.Unauthorized, Status(() => _admin.KeepAlive()));

            var wrong = new RDMSWebClient($"http://127.0.0.1:{_server.Port}/");
            var refused = wrong.LoginRsa("admin", new RDMOLoginParameters { Password = "nope" });
            Assert.Equal(SaveResult.AccessDenied, refused.Result);
            Assert.Null(refused.Data);

            using (var legacyServer = TeamServerFixture.Start(false))
            {
                var legacy = new RDMSWebClient($"http://127.0.0.1:{legacyServer.Port}/");
                Assert.Equal(SaveResult.OK, legacy.LoginWithPartial("admin", new RDMOLoginParameters { Password = "s3cret" }).Result);
                Assert.Null(legacy.SessionKey);
                legacy.KeepAlive();
                var legacyWrong = new RDMSWebClient($"http://127.0.0.1:{legacyServer.Port}/");
                Assert.Equal(SaveResult.AccessDenied, legacyWrong.LoginWithPartial("admin", new RDMOLoginParameters { Password = "S3cret" }).Result);
            }
        }

        [Fact]
        public void Repositories_SavedOneIsListed()
        {
            var id = Guid.NewGuid();
            Assert.Equal(SaveResult.OK, _admin.SaveRepository(new RepositoryEntity { ID = id, Name = "Lab" }).Result);
            var names = _admin.GetRepositories().Data.Select(r => r.Name).ToList();
            Assert.Contains("Default", names);
            Assert.Contains("Lab", names);
            Assert.Equal("Lab", _admin.GetRepositoryName(id).Data);
        }

        [Fact]
        public void Entry_SaveLoadDelete_WithHistory()
        {
            var id = NewEntry("web", "<Connection><Host>a</Host></Connection>");
            Assert.Equal(SaveResult.OK, _admin.SaveConnection(new ConnectionInfoEntity { ID = id, Name = "web", Data = "<Connection><Host>b</Host></Connection>" }).Result);

            var loaded = _admin.GetData(new DataOptionsEntity()).Data.Connections.Single(c => c.ID == id);
            Assert.Contains("<Host>b</Host>", loaded.Data);
            var history = _admin.GetHistory(id).Data;
            Assert.Equal(2, history.Length);
            Assert.Contains("<Host>a</Host>", _admin.GetHistoryData(id, history[0].ID).Data);

            Assert.Equal(SaveResult.OK, _admin.DeleteConnection(id.ToString()).Result);
            Assert.DoesNotContain(_admin.GetData(new DataOptionsEntity()).Data.Connections, c => c.ID == id);
            Assert.Contains(_admin.GetHistoryDeleted().Data, h => h.ConnectionID == id);
        }

        [Fact]
        public void LockCheckOutCheckIn_HolderExcludesOthers()
        {
            var id = NewEntry("locked");
            var bob = NewUser("bob-lock");
            Assert.Equal(SaveResult.OK, _admin.LockEdit(id).Result);
            Assert.Equal("admin", bob.GetLockEdit(id).Data.UserName);
            Assert.Equal(SaveResult.AccessDenied, bob.SaveConnection(new ConnectionInfoEntity { ID = id, Name = "x" }).Result);
            Assert.Equal(SaveResult.OK, _admin.ReleaseLockEdit(id).Result);

            Assert.Equal(SaveResult.OK, bob.CheckOut(id, "patching", DateTime.UtcNow.AddHours(1)).Result);
            Assert.Equal("patching", _admin.GetCheckOut(id).Data.Comment);
            Assert.Equal(SaveResult.Error, _admin.LockEdit(id).Result);
            Assert.Equal(SaveResult.OK, bob.CheckIn(id).Result);
            Assert.Null(_admin.GetCheckOut(id).Data);
            Assert.Equal(SaveResult.OK, _admin.LockEdit(id).Result);
        }

        [Fact]
        public void Attachment_UploadDownload_PrivateOneDenied()
        {
            var entry = NewEntry("with file");
            var attachment = new AttachmentItem { ID = Guid.NewGuid(), ConnectionID = entry, FileName = "notes.txt", IsPrivate = true };
            Assert.Equal(SaveResult.OK, _admin.SaveAttachment(attachment).Result);
            var content = Encoding.UTF8.GetBytes("root password rotated");
            Assert.Equal(SaveResult.OK, _admin.UploadAttachmentDocument(attachment.ID, content).Result);

            Assert.Equal(content, _admin.DownloadAttachmentDocument(attachment.ID).Data);
            Assert.Equal("notes.txt", _admin.GetAttachments(entry.ToString()).Data.Single().FileName);
            var denied = NewUser("bob-files").DownloadAttachmentDocument(attachment.ID);
            Assert.Equal(SaveResult.AccessDenied, denied.Result);
            Assert.Null(denied.Data);
        }

        [Fact]
        public void Logs_WrittenAndReadByEntry()
        {
            var entry = NewEntry("logged");
            Assert.Equal(SaveResult.OK, _admin.AddLogEntry(new LogEntryEntity { ID = Guid.NewGuid(), ConnectionID = entry, Message = "opened" }).Result);
            var logs = _admin.GetLogEntries(new LogFilterEntity { ConnectionID = entry }).Data;
            Assert.Equal("opened", logs.Single().Message);
            Assert.Equal("admin", logs.Single().UserName);
            Assert.Contains("admin", _admin.GetLoggedUserNames().Data);
        }

        [Fact]
        public void HandbookPages_CreateUpdateHistoryDelete()
        {
            var entry = NewEntry("documented");
            var page = _admin.CreateConnectionHandbookPage(new ConnectionHandbookPage { ConnectionID = entry, Title = "Setup", Content = "step 1" }).Data;
            page.Title = "Setup v2";
            Assert.Equal(SaveResult.OK, _admin.UpdateConnectionHandbookPage(page).Result);

            Assert.Equal("Setup v2", _admin.GetConnectionHandbookPage(entry, page.ID).Data.Title);
            Assert.Equal("Setup v2", _admin.GetConnectionHandbookPagesSummary(entry).Data.Single().Title);
            Assert.Equal("Setup", _admin.GetConnectionHandbookPagesHistory(entry).Data.Single().Title);
            Assert.Equal(SaveResult.OK, _admin.DeleteConnectionHandbookPage(page.ID).Result);
            Assert.Empty(_admin.GetConnectionHandbookPages(entry).Data);
        }

        [Fact]
        public void Todos_SavedAndFilteredByEntry()
        {
            var entry = NewEntry("todo");
            Assert.Equal(SaveResult.OK, _admin.SaveTodo(new TodoEntity { ConnectionID = entry, Description = "renew cert" }).Result);
            NewEntry("other");
            Assert.Equal("renew cert", _admin.GetTodoData(new RDMSTodoFilter { ConnectionID = entry }).Data.Single().Description);
        }

        [Fact]
        public void UsersAndGroups_AdministeredByAdministratorOnly()
        {
            var carol = NewUser("carol");
            Assert.Contains(_admin.GetUsers().Data, u => u.UserSecurity.Name == "carol");
            var denied = carol.AddUser(new UserEntity { UserSecurity = new UserSecurityEntity { Name = "mallory" }, UserAccount = new UserAccountEntity() }, "x");
            Assert.Equal(SaveResult.AccessDenied, denied.Result);

            Assert.Equal(SaveResult.OK, _admin.SaveGroupInfo(null, new GroupInfoEntity { Name = "Ops" }).Result);
            Assert.Equal(SaveResult.OK, _admin.SaveGroupInfo("Ops", new GroupInfoEntity { Name = "Operations" }).Result);
            var group = _admin.GetGroupInfos().Data.Single();
            Assert.Equal("Operations", group.Name);
            Assert.Equal(SaveResult.AccessDenied, carol.DeleteGroupInfo(group.ID).Result);
            Assert.Equal(SaveResult.OK, _admin.DeleteGroupInfo(group.ID).Result);
            Assert.Empty(_admin.GetGroupInfos().Data);
        }

        [Fact]
        public void TwoFactorInfo_SavedAndReadBack()
        {
            var dave = NewUser("dave");
            var id = _admin.GetUsers().Data.Single(u => u.UserSecurity.Name == "dave").UserSecurity.ID;
            var info = new TwoFactorInfo { AuthenticationType = TwoFactorAuthenticationType.Email, IsConfigured = true, AccountName = "dave@example.test" };
            Assert.Equal(SaveResult.OK, dave.SaveTwoFactorInfo(info).Result);

            var read = _admin.GetEncrypted2FAInfo(id).Data;
            Assert.Equal(TwoFactorAuthenticationType.Email, read.AuthenticationType);
            Assert.Equal("dave@example.test", read.AccountName);
            Assert.Equal(SaveResult.Error, _admin.GetEncrypted2FAInfo(Guid.NewGuid()).Result);
        }

        [Fact]
        public void RemoteCommands_DefinedAndExecuted()
        {
            NewEntry("cmd-entry");
            Assert.Contains(_admin.GetRemoteCommandDefinitions().Data, d => d.Name == "EntryNames");
            Assert.Contains("cmd-entry", _admin.ExecuteRemoteCommand("EntryNames", new RemoteCommandInput()).Data.Output.Split('\n'));
            var batch = _admin.ExecuteBatchRemoteCommands(new RemoteCommandBatchInput
            {
                Commands = new[] { new RemoteCommandInput { Name = "Echo", Argument = "hi" }, new RemoteCommandInput { Name = "Format" } },
            }).Data.Results;
            Assert.Equal(new[] { true, false }, batch.Select(r => r.Success));
            Assert.Equal("hi", batch[0].Output);
        }

        [Fact]
        public void BrowserCredentials_FoundByHostAndDecrypted()
        {
            var id = NewEntry("intranet", "<Connection><Url>https://intranet.example.test/login</Url><UserName>web</UserName><Password>p@ss</Password></Connection>");
            var found = _admin.GetConnectionForBrowserExtension("https://INTRANET.example.test/home").Data;
            Assert.Equal(id.ToString(), found.Single().Id);

            var credentials = _admin.GetWebCredentials(id.ToString()).Data;
            Assert.Equal("web", credentials.UserName);
            Assert.Equal("p@ss", credentials.Password);
        }
    }
}
