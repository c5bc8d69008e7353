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
    public class MariaDBTests : IClassFixture<MariaDbServer>
    {
        private readonly MariaDbServer server;

        public MariaDBTests(MariaDbServer server)
        {
            this.server = server;
            CoreServices.Initialize();
            ServiceContainer.Register(typeof(IUIService), new ConsoleUIService(new StringReader(string.Empty), TextWriter.Null));
            ServiceContainer.Register(typeof(IApplicationService), new SQLiteTests.Application());
        }

        private string NewSchema()
        {
            var schema = "rdm_" + Guid.NewGuid().ToString("N").Substring(0, 8);
            MySQLHelper.CreateSchema(schema, server.ConnectionString(null));
            return schema;
        }

        private MariaDBConnectionDataSource Select(string schema)
        {
            var ds = new MariaDBConnectionDataSource
            {
                ID = Guid.NewGuid(), Name = "Team", Host = "127.0.0.1:" + server.Port, Database = schema, User = MariaDbServer.User, Password = MariaDbServer.Password,
            };
            OptionManager.Options.DataSourceList.Clear();
            OptionManager.Options.DataSourceList.Add(ds);
            ConnectionManager.DataSource = ds;
            Assert.True(DataSourceManager.UpgradeDatabase());
            Assert.True(ConnectionManager.RefreshConnections());
            return ds;
        }

        [Fact]
        public void SchemaIsCreatedOnce()
        {
            var schema = "rdm_" + Guid.NewGuid().ToString("N").Substring(0, 8);
            Assert.False(MySQLHelper.SchemaExists(schema, server.ConnectionString(null)));
            MySQLHelper.CreateSchema(schema, server.ConnectionString(null));
            MySQLHelper.CreateSchema(schema, server.ConnectionString(null));
            Assert.True(MySQLHelper.SchemaExists(schema, server.ConnectionString(null)));
            Assert.Equal(string.Empty, MySQLHelper.TestSchemaConnection(server.ConnectionString(schema)));
        }

        [Theory]
        [InlineData("wrong", false, "Access denied")]
        [InlineData(MariaDbServer.Password, true, "Unable to connect")]
        public void AWrongPasswordOrAClosedPortIsRefused(string password, bool closedPort, string message)
        {
            var port = server.Port;
            if (closedPort)
            {
                var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
                listener.Start();
                port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
                listener.Stop();
            }

            var connectionString = server.ConnectionString(null, MariaDbServer.User, password).Replace("Port=" + server.Port, "Port=" + port);
            Assert.Contains(message, MySQLHelper.TestSchemaConnection(connectionString));
        }

        [Fact]
        public void NewSchemaGetsItsTablesAndKeepsEntries()
        {
            var schema = NewSchema();
            var ds = Select(schema);
            Assert.False(ds.IsUpgradeRequired);
            Assert.Equal(1, ds.DatabaseVersion);
            var schemaXml = System.Xml.Linq.XElement.Parse(ds.GetSchemaXml());
            Assert.Equal("1", schemaXml.Element("version").Value);
            Assert.Contains("Connection", schemaXml.Element("tables").Elements("table").Select(t => t.Element("name").Value));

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

            Select(schema);
            Assert.Equal(new[] { "Office", "Server" }, ConnectionManager.Connections.Select(c => c.Name).OrderBy(n => n));
            var server2 = ConnectionManager.FindConnection(rdp.ID);
            Assert.Equal(new[] { "10.0.0.3", "Office" }, new[] { server2.Host, server2.Group });
            Assert.Null(ConnectionManager.FindConnection(ssh.ID));
        }

        [Fact]
        public void OpeningAndClosingAnEntryIsLoggedAndEarlierVersionsKept()
        {
            var ds = Select(NewSchema());
            var rdp = ConnectionManager.CreateConnectionInstance(ConnectionType.RDPConfigured);
            rdp.Name = "Server";
            rdp.Group = "Office";
            rdp.Host = "10.0.0.1";
            ConnectionManager.AddConnection(ds, rdp);
            var ssh = ConnectionManager.CreateConnectionInstance(ConnectionType.SSH);
            ssh.Name = "Router";
            ConnectionManager.AddConnection(ds, ssh);

            var opened = new LogConnectionOpenedInfo(rdp, ds.ID.ToString(), null, "Opened", "admin", Guid.NewGuid()) { SupportClose = true };
            LogManager.LogConnectionOpened(opened, false);
            LogManager.LogConnectionOpened(new LogConnectionOpenedInfo(ssh, ds.ID.ToString(), null, "Opened", "root", Guid.NewGuid()), false);
            Assert.Equal(2, ds.Log.GetOpenedConnections().Length);
            LogManager.LogConnectionClosed(new LogConnectionClosedInfo { ResultID = opened.ResultID.ToString(), EndDateTime = DateTime.Now, ClosePrompt = "done" }, false);

            var log = ds.Log.GetLog(new LogFilter { ConnectionID = rdp.ID }).Single();
            Assert.Equal(new object[] { "Server", "Office", "done" }, new object[] { log.ConnectionName, log.GroupName, log.ClosePrompt });
            Assert.NotNull(log.EndDateTime);
            Assert.Equal(new[] { "Router" }, ds.Log.GetLog(new LogFilter { ConnectionName = "Router" }).Select(l => l.ConnectionName));
            Assert.Equal(ssh.ID, ds.Log.GetOpenedConnections().Single().ConnectionID);

            rdp.Host = "10.0.0.2";
            ConnectionManager.SaveConnection(ds, rdp);
            var version = ds.Log.GetHistory(rdp.ID).Single();
            Assert.Contains("10.0.0.1", ds.Log.GetHistoryData(rdp.ID, version.ID));
            ds.Log.DeleteHistory(DateTime.Now.AddDays(1));
            Assert.Empty(ds.Log.GetHistory(rdp.ID));
            rdp.Host = "10.0.0.4";
            ConnectionManager.SaveConnection(ds, rdp);
            Assert.True(ConnectionManager.DeleteConnection(ds, rdp));
            Assert.Equal(rdp.ID, ds.Log.GetHistoryDeleted().Single().ConnectionID);
        }

        [Fact]
        public void AUserIsCreatedAsAnAccountGrantedOnTheSchemaAndChangesItsPassword()
        {
            var schema = NewSchema();
            var ds = Select(schema);
            var name = "u" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var user = UserEntity.Create();
            user.UserSecurity.Name = name;
            user.UserProfile.FirstName = "Jo";
            user.UserProfile.LastName = "Smith";
            Assert.Equal(SaveDataRowResult.Inserted, ds.Security.SaveUser(user, false, "Pw-1", new SecuritySubDataSource.SaveUserInfoCustomData(), new Guid[0]));
            Assert.Equal(SaveDataRowResult.Updated, ds.Security.SaveUser(user, true, null, new SecuritySubDataSource.SaveUserInfoCustomData(), new Guid[0]));
            Assert.Equal(new[] { "Jo Smith" }, ds.Security.GetUsers().Where(u => u.UserSecurity.Name == name).Select(u => u.UserAccount.FullName));

            Assert.Equal(string.Empty, MySQLHelper.TestSchemaConnection(server.ConnectionString(schema, name, "Pw-1")));
            Assert.Contains("denied", MySQLHelper.TestSchemaConnection(server.ConnectionString("mysql", name, "Pw-1")));

            var own = Select(schema);
            own.User = name;
            own.Password = "Pw-1";
            Assert.True(own.Security.ChangePassword("Pw-1", "Pw-2"));
            Assert.Contains("Access denied", MySQLHelper.TestSchemaConnection(server.ConnectionString(schema, name, "Pw-1")));
            Assert.Equal(string.Empty, MySQLHelper.TestSchemaConnection(server.ConnectionString(schema, name, "Pw-2")));

            Assert.True(ds.Security.ResetPassword(user, "Pw-3"));
            Assert.Equal(string.Empty, MySQLHelper.TestSchemaConnection(server.ConnectionString(schema, name, "Pw-3")));

            Assert.True(ds.Security.DeleteUser(user));
            Assert.DoesNotContain(name, ds.Security.GetUsers().Select(u => u.UserSecurity.Name));
            Assert.Contains("Access denied", MySQLHelper.TestSchemaConnection(server.ConnectionString(schema, name, "Pw-3")));
        }

        private MariaDBConnectionDataSource SelectAs(string schema, string user, string password)
        {
            // a start: a new data source object, as the options give it back, logs its user in
            var ds = new MariaDBConnectionDataSource
            {
                ID = Guid.NewGuid(), Name = "Team", Host = "127.0.0.1:" + server.Port, Database = schema, User = user, Password = password,
                PrivateVaultConnectionType = PrivateVaultConnectionType.SharedOnServer,
            };
            OptionManager.Options.DataSourceList.Clear();
            OptionManager.Options.DataSourceList.Add(ds);
            ConnectionManager.DataSource = ds;
            Assert.True(ConnectionManager.RefreshConnections());
            return ds;
        }

        [Fact]
        public void AUsersPrivateVaultIsReadBackByThatUserOnlyAfterARestart()
        {
            var schema = NewSchema();
            var admin = Select(schema);
            var name = "u" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var user = UserEntity.Create();
            user.UserSecurity.Name = name;
            Assert.Equal(SaveDataRowResult.Inserted, admin.Security.SaveUser(user, false, "Pw-1", new SecuritySubDataSource.SaveUserInfoCustomData(), new Guid[0]));

            SelectAs(schema, name, "Pw-1");
            Assert.Equal(user.UserSecurity.ID, SecurityManager.UserInfoID);
            Assert.False(SecurityManager.IsAdministrator);
            var key = new Connection { ID = Guid.NewGuid(), Name = "My key", ConnectionType = ConnectionType.Credential };
            Assert.NotNull(PrivateConnectionManager.PrivateDataSource.SaveConnection(key));

            SelectAs(schema, name, "Pw-1");
            Assert.Equal(new[] { "My key" }, PrivateConnectionManager.Connections.Select(c => c.Name));

            // the administrator of the schema, not in its users, logs in as administrator with a vault of its own
            SelectAs(schema, MariaDbServer.User, MariaDbServer.Password);
            Assert.Null(SecurityManager.UserInfoID);
            Assert.True(SecurityManager.IsAdministrator);
            Assert.Empty(PrivateConnectionManager.Connections);

            // a disabled user is not logged in: the application's error path tells why
            user.UserSecurity.IsEnabled = false;
            Assert.Equal(SaveDataRowResult.Updated, admin.Security.SaveUser(user, true, null, new SecuritySubDataSource.SaveUserInfoCustomData(), new Guid[0]));
            var output = new StringWriter();
            ServiceContainer.Register(typeof(IUIService), new ConsoleUIService(new StringReader(string.Empty), output));
            SelectAs(schema, name, "Pw-1");
            Assert.False(ConnectionManager.IsReady);
            Assert.Contains(Daldevel.RemoteDesktopManager.Properties.MsgResources.InvalidUserNameOrPasswordPleaseVerifyYourCredentials, output.ToString());
        }

        [Fact]
        public void RolesAreSavedListedAndDeleted()
        {
            var ds = Select(NewSchema());
            var role = new RoleEntity(new UserAccountEntity { ID = Guid.NewGuid(), FullName = "Operators" }, new UserSecurityEntity { Name = "Operators", UserType = (int)UserType.Role, CanEdit = true }, new UserProfileEntity());
            role.UserSecurity.ID = role.UserAccount.ID;
            Assert.Equal(SaveDataRowResult.Inserted, ds.Security.SaveRole(role, new Guid[0]));
            Assert.Equal(SaveDataRowResult.Updated, ds.Security.SaveRole(role, new Guid[0]));
            Assert.Equal(new[] { "Operators" }, ds.Security.GetRoles().Select(r => r.UserSecurity.Name));
            Assert.True(ds.Security.DeleteRole(role));
            Assert.Empty(ds.Security.GetRoles());
        }

        [Fact]
        public void InformationPageNamesTheHostAndSchema()
        {
            var schema = NewSchema();
            var page = Select(schema).Information.GetInformation();

            Assert.Contains("127.0.0.1:" + server.Port, page);
            Assert.Contains(schema, page);
        }

        [Fact]
        public void AttachmentsAreKeptWithTheirEntry()
        {
            var schema = NewSchema();
            var ds = Select(schema);
            var rdp = ConnectionManager.CreateConnectionInstance(ConnectionType.RDPConfigured);
            rdp.Name = "Server";
            ConnectionManager.AddConnection(ds, rdp);
            var source = Path.Combine(server.Dir, schema + ".txt");
            File.WriteAllText(source, "rack 4, slot 2");

            ds.Attachment.SaveAttachment(new AttachmentItem { ID = Guid.NewGuid(), ConnectionID = rdp.ID, Title = "Notes" }, source);

            ds = Select(schema);
            var listed = ds.Attachment.GetAttachments(rdp);
            Assert.Equal(new[] { schema + ".txt" }, listed.Select(a => a.FileName));
            Assert.Equal("rack 4, slot 2", System.Text.Encoding.UTF8.GetString(ds.Attachment.GetDocument(listed[0])));
            ds.Attachment.DeleteAttachment(listed[0]);
            Assert.Empty(ds.Attachment.GetAttachments(rdp));
        }

        [Fact]
        public void TodoIsReadBackUpdatedAndDeletedWithItsEntry()
        {
            var schema = NewSchema();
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

        [Fact]
        public void GroupInfosAreSavedListedAndCheckedForDuplicates()
        {
            Select(NewSchema());
            var service = new GroupInfoService();
            var table = service.CreateGroupInfoDataTable();
            var row = table.Rows.Add(Guid.NewGuid(), "Admins", "The administrators");
            var group = new GroupInfoRow { ID = (Guid)row["ID"], Name = "Admins", Description = "The administrators", DataRow = row };

            Assert.Equal(SaveDataRowResult.Inserted, service.SaveGroupInfo(group));

            var saved = service.GetAllGroupInfos().Rows.Cast<System.Data.DataRow>().Single();
            Assert.Equal("Admins", saved["Name"]);
            Assert.True(service.DuplicateExists("admins", Guid.NewGuid().ToString(), null));
            Assert.False(service.DuplicateExists("Admins", Convert.ToString(saved["ID"]), null));
        }
}
}
