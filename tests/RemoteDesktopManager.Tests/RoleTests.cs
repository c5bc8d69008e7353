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
    // Roles and security groups of a MariaDB data source (which keeps them) through the role and security services.
    [Collection("ConnectionManager")]
    public class RoleTests : IClassFixture<MariaDbServer>
    {
        private readonly MariaDbServer server;

        public RoleTests(MariaDbServer server)
        {
            this.server = server;
            CoreServices.Initialize();
            ServiceContainer.Register(typeof(IUIService), new ConsoleUIService(new StringReader(string.Empty), TextWriter.Null));
            ServiceContainer.Register(typeof(IApplicationService), new SQLiteTests.Application());
            ServiceContainer.Register(typeof(IRoleService), new RoleService());
            ServiceContainer.Register(typeof(ISecurityRoleService), new SecurityRoleService());
            ServiceContainer.Register(typeof(ISecurityService), new SecurityService());
        }

        private static RoleEntity Role(string name)
        {
            var role = new RoleEntity(new UserAccountEntity { ID = Guid.NewGuid(), FullName = name }, new UserSecurityEntity { Name = name, UserType = (int)UserType.Role }, new UserProfileEntity());
            role.UserSecurity.ID = role.UserAccount.ID;
            return role;
        }

        [Fact]
        public void Roles_SavedListedNamedAndDeleted()
        {
            var schema = "rdm_" + Guid.NewGuid().ToString("N").Substring(0, 8);
            MySQLHelper.CreateSchema(schema, server.ConnectionString(null));
            var ds = new MariaDBConnectionDataSource { ID = Guid.NewGuid(), Name = "Team", Host = "127.0.0.1:" + server.Port, Database = schema, User = MariaDbServer.User, Password = MariaDbServer.Password };
            OptionManager.Options.DataSourceList.Clear();
            OptionManager.Options.DataSourceList.Add(ds);
            ConnectionManager.DataSource = ds;
            Assert.True(DataSourceManager.UpgradeDatabase());
            Assert.True(ConnectionManager.RefreshConnections());

            var operators = Role("Operators");
            var auditors = Role("Auditors");
            Assert.Equal(SaveDataRowResult.Inserted, Kernel.RoleService.SaveRole(operators, new Guid[0]));
            Assert.Equal(SaveDataRowResult.Inserted, Kernel.RoleService.SaveRole(auditors, new Guid[0]));

            Assert.Equal(new[] { "Auditors", "Operators" }, Kernel.RoleService.GetAllRoleNames().OrderBy(n => n));
            Assert.Equal(new[] { "Operators" }, Kernel.RoleService.GetRoleNames(new[] { operators.UserSecurity.ID.ToString(), Guid.NewGuid().ToString() }));
            Assert.Equal("Auditors, Unknown", Kernel.SecurityRoleService.FormatRoles(new[] { auditors.UserSecurity.ID.ToString(), "Unknown" }));

            Assert.True(Kernel.RoleService.DeleteRole(operators));
            Assert.Equal(new[] { "Auditors" }, Kernel.RoleService.GetAllRoles().Select(r => r.UserSecurity.Name));
            Assert.Equal(new[] { "Auditors" }, Kernel.RoleService.GetAllRoleNames());

            Assert.Equal(SaveDataRowResult.Inserted, ds.Security.SaveGroupInfo(new GroupInfoRow { Name = "Servers" }));
            Assert.Equal(SaveDataRowResult.Inserted, ds.Security.SaveGroupInfo(new GroupInfoRow { Name = "Desktops" }));
            var groups = Kernel.SecurityService.GetUserGroupInfosForAdministration();
            Assert.Equal(new[] { "Desktops", "Servers" }, groups.Rows.Cast<System.Data.DataRow>().Select(r => (string)r["Name"]).OrderBy(n => n));
            var servers = groups.Rows.Cast<System.Data.DataRow>().Single(r => (string)r["Name"] == "Servers")["ID"].ToString();
            var entry = new Daldevel.RemoteDesktopManager.Business.Connection { Name = "Db", SecurityGroup = servers };
            Assert.Equal("Servers", Kernel.SecurityService.GetSecurityGroupNames(entry));
            Assert.Equal(CanSaveResult.Allowed, Kernel.SecurityService.CanEdit(entry));
        }
    }
}
