using System;
using System.IO;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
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
        }

        [Fact]
        public void SchemaIsCreatedOnceAndAWrongPasswordIsRefused()
        {
            var schema = "rdm_" + Guid.NewGuid().ToString("N").Substring(0, 8);
            Assert.False(MySQLHelper.SchemaExists(schema, server.ConnectionString(null)));
            MySQLHelper.CreateSchema(schema, server.ConnectionString(null));
            MySQLHelper.CreateSchema(schema, server.ConnectionString(null));
            Assert.True(MySQLHelper.SchemaExists(schema, server.ConnectionString(null)));
            Assert.Equal(string.Empty, MySQLHelper.TestSchemaConnection(server.ConnectionString(schema)));

            Assert.Contains("Access denied", MySQLHelper.TestSchemaConnection(server.ConnectionString(schema, MariaDbServer.User, "wrong")));
        }
    }
}
