using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Start;
using Xunit;

namespace RemoteDesktopManager.Tests
{
    // No SQL Server runs here: these follow the SQL Server data source up to the server's door.
    [Collection("ConnectionManager")]
    public class SQLServerTests
    {
        private readonly StringWriter output = new StringWriter();

        public SQLServerTests()
        {
            CoreServices.Initialize();
            ServiceContainer.Register(typeof(IUIService), new ConsoleUIService(new StringReader(string.Empty), output));
        }

        // A loopback port that nothing listens on.
        private static int ClosedPort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        // "host,port" is taken as is only on Azure; elsewhere the data source first looks the whole text up as a host name.
        private static SQLServerConnectionDataSource DataSource(string server, SqlServerLoginMode mode)
        {
            return new SQLServerConnectionDataSource
            {
                SqlAzure = server.Contains(","),
                ID = Guid.NewGuid(),
                Server = server,
                Database = "rdm",
                Domain = "CORP",
                User = "bob",
                Password = "secret",
                LoginMode = mode,
                Timeout = 2
            };
        }

        [Theory]
        [InlineData(SqlServerLoginMode.standard, false, "bob")]
        [InlineData(SqlServerLoginMode.integratedSecurity, true, "CORP\\bob")]
        public void ConnectionStringFollowsTheLoginMode(SqlServerLoginMode mode, bool integrated, string userId)
        {
            var builder = new SqlConnectionStringBuilder(DataSource("127.0.0.1", mode).ConnectionString);

            Assert.Equal("127.0.0.1", builder.DataSource);
            Assert.Equal("rdm", builder.InitialCatalog);
            Assert.Equal(integrated, builder.IntegratedSecurity);
            Assert.Equal(userId, builder.UserID);
            Assert.Equal("secret", builder.Password);
            Assert.Equal(2, builder.ConnectTimeout);
        }

        [Fact]
        public void FullUpgradeScriptCreatesTheSchemaThenRunsEveryStepInOrder()
        {
            // A connection string SqlClient refuses at once: the version can't be read, so the script starts from an empty database.
            var ds = DataSource("127.0.0.1", SqlServerLoginMode.standard);
            ds.ForceConnectionString = "no server";

            string script = ds.DBScriptFullUpgrade;

            Assert.StartsWith("-- Init", script.TrimStart());
            Assert.Contains("CREATE TABLE [Connection]", script);
            var steps = Regex.Matches(script, @"-- Version (\d+)");
            Assert.Equal(414, steps.Count);
            for (int i = 0; i < steps.Count; i++)
            {
                Assert.Equal((i + 1).ToString(), steps[i].Groups[1].Value);
            }

            int step397 = script.IndexOf("-- Version 397", StringComparison.Ordinal);
            int step398 = script.IndexOf("-- Version 398", StringComparison.Ordinal);
            Assert.Contains("ADD [OriginalRepositoryID]", script.Substring(step397, step398 - step397));
            Assert.EndsWith("SET Version = 414" + Environment.NewLine + "GO" + Environment.NewLine, script);
        }

        [Fact]
        public void CreateScriptIsOneBatchThatCreatesEachCalledProcedureAndViewInItsOwnExec()
        {
            // RDMSManager.CreateDatabase sends the create script as one command: no GO line, and each CREATE PROCEDURE,
            // VIEW or TRIGGER (which must open its batch) goes through its own EXEC.
            string script = DataSource("127.0.0.1", SqlServerLoginMode.standard).DBScriptInit;

            Assert.DoesNotMatch(@"(?im)^\s*GO\s*$", script);
            var creates = Regex.Matches(script, @"(EXEC\(N')?CREATE (PROCEDURE|VIEW|TRIGGER) \[(\w+)\]").Cast<Match>().ToList();
            Assert.All(creates, m => Assert.True(m.Groups[1].Success, m.Groups[3].Value));
            var called = new HashSet<string> { "SP_AttachmentInsert", "ConnectionHistoryData", "DeleteOrphanConnectionHistory", "PR_USER_GET_INFO_V4", "vUSER", "vUSER_PASSWORD" };
            Assert.Subset(new HashSet<string>(creates.Select(m => m.Groups[3].Value)), called);
        }

        [Theory]
        [InlineData(0, true, false)]
        [InlineData(396, true, false)]
        [InlineData(397, true, true)]
        [InlineData(414, false, true)]
        public void DatabaseVersionDecidesTheUpgradeAndTheOriginalRepositoryColumn(int version, bool upgrade, bool originalRepository)
        {
            var ds = DataSource("127.0.0.1", SqlServerLoginMode.standard);
            ds.DatabaseVersion = version;

            Assert.Equal(upgrade, ds.IsUpgradeRequired);
            Assert.Equal(originalRepository, ds.IsOriginalRepositoryIDSupported);
        }

        [Fact]
        public void CommandPlaceholdersTakeTheParameterNames()
        {
            var ds = DataSource("127.0.0.1", SqlServerLoginMode.standard);
            var command = new SqlCommand("SELECT * FROM ConnectionLog WHERE ConnectionID = ? AND Username = ?");
            command.Parameters.Add(ds.CreateParameter("ConnectionID", Guid.Empty));
            command.Parameters.Add(ds.CreateParameter("Username", "bob"));

            ds.PrepareDbCommand(command);

            Assert.Equal("SELECT * FROM ConnectionLog WHERE ConnectionID = @ConnectionID AND Username = @Username", command.CommandText);
            Assert.Equal(System.Data.CommandType.Text, command.CommandType);

            // a procedure of the create script, called by its bare name, gets the command's parameters
            var procedure = new SqlCommand("SP_AttachmentGetAll");
            procedure.Parameters.Add(ds.CreateParameter("@connectionID", Guid.Empty));
            ds.PrepareDbCommand(procedure);
            Assert.Equal(System.Data.CommandType.StoredProcedure, procedure.CommandType);
        }

        [Fact]
        public void UnreachableServerIsReportedAndNoRepositoryIsChosen()
        {
            var ds = DataSource("127.0.0.1," + ClosedPort(), SqlServerLoginMode.standard);

            Assert.Null(ds.SelectRepository());
            Assert.StartsWith(MsgResources.UnableToConnectToTheDatabaseCrLfCrLf, output.ToString());
            Assert.True(output.ToString().Length > MsgResources.UnableToConnectToTheDatabaseCrLfCrLf.Length + 2);
        }
    }
}
