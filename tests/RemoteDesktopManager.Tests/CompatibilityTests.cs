using System;
using System.IO;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Options;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Start;
using Services.Android.Utils.CompatibilityUtils;
using Xunit;

namespace RemoteDesktopManager.Tests
{
    [Collection("ConnectionManager")]
    public class CompatibilityTests
    {
        public CompatibilityTests()
        {
            CoreServices.Initialize();
            OptionManager.ApplyImportedOptions(new Option());
        }

        [Fact]
        public void AnRdpEntryUsingALastPassRedirectionCannotOpen()
        {
            ServiceContainer.Register(typeof(IUIService), new ConsoleUIService(new StringReader(string.Empty), TextWriter.Null));
            ServiceContainer.Register(typeof(IApplicationService), new SQLiteTests.Application());
            var ds = new XmlConnectionDataSource { ID = Guid.NewGuid(), Name = "Local", FileName = Path.Combine(Path.GetTempPath(), "rdm-compat-" + Guid.NewGuid().ToString("N"), "entries.xml") };
            OptionManager.Options.DataSourceList.Add(ds);
            ConnectionManager.DataSource = ds;
            Assert.True(ConnectionManager.RefreshConnections());
            var lastPass = ConnectionManager.CreateConnectionInstance(ConnectionType.Credential);
            lastPass.Name = "LastPass";
            lastPass.Credentials.CredentialType = CredentialResolverConnectionType.LastPass;
            lastPass.Credentials.LastPassMode = LastPassModeType.Redirect;
            ConnectionManager.AddConnection(ds, lastPass);
            var rdp = ConnectionManager.CreateConnectionInstance(ConnectionType.RDP);
            rdp.Name = "Server";
            rdp.CredentialConnectionID = lastPass.ID.ToString();
            ConnectionManager.AddConnection(ds, rdp);

            var report = CompatibilityUtils.GetCompatibilityReport(ConnectionManager.FindConnection(rdp.ID));

            Assert.Equal(CompatibilityLevel.Error, report.LowestCompatibilityLevel);
            Assert.Contains("LastPass credentials redirection", CompatibilityUtils.GenerateErrorMessage(report));
        }

        [Theory]
        [InlineData(ConnectionType.RDP, RDPType.Normal, Modes.Configured, false, CompatibilityLevel.FullCompatibility)]
        [InlineData(ConnectionType.RDP, RDPType.Azure, Modes.Configured, false, CompatibilityLevel.Warning)]
        [InlineData(ConnectionType.RDP, RDPType.Azure, Modes.FileLink, false, CompatibilityLevel.Error)]
        [InlineData(ConnectionType.RDP, RDPType.Normal, Modes.EmbeddedFile, false, CompatibilityLevel.Error)]
        [InlineData(ConnectionType.Web, RDPType.Normal, Modes.Configured, false, CompatibilityLevel.Error)]
        [InlineData(ConnectionType.Web, RDPType.Normal, Modes.Configured, true, CompatibilityLevel.FullCompatibility)]
        [InlineData(ConnectionType.Group, RDPType.Azure, Modes.FileLink, false, CompatibilityLevel.FullCompatibility)]
        public void SettingsThatAndroidCannotOpenAreReported(ConnectionType type, RDPType rdpType, Modes mode, bool external, CompatibilityLevel level)
        {
            var entry = new Connection { ConnectionType = type, SubMode = (int)mode };
            entry.RDP.RDPType = rdpType;
            entry.ILO.Version = ILOVersion.ILO2;
            entry.DisplayMode = external ? ConnectionDisplayMode.External : ConnectionDisplayMode.Embedded;
            OptionManager.Options.OpenWebSessionsInExternalBrowserWhenDisplayModeIsExternal = external;

            var report = CompatibilityUtils.GetCompatibilityReport(entry);

            Assert.Equal(level, report.LowestCompatibilityLevel);
            Assert.Equal(level == CompatibilityLevel.FullCompatibility, CompatibilityUtils.GenerateErrorMessage(report) == "No compatibility issues were found");
        }
    }
}
