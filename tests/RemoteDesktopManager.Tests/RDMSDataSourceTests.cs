using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Xunit;

namespace RemoteDesktopManager.Tests
{
    public class RDMSDataSourceTests : IClassFixture<TeamServerFixture>
    {
        private readonly TeamServer.TeamServer _server;

        public RDMSDataSourceTests(TeamServerFixture fixture)
        {
            _server = fixture.Server;
        }

        private string Url => $"http://127.0.0.1:{_server.Port}/";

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
    }
}
