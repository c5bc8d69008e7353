using System;
using System.IO;
using System.Linq;
using Client;
using Core.ConnectionTypeDescriptors.AddOns;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Start;
using Xunit;

namespace RemoteDesktopManager.Tests
{
    // Add-ons and the client tools: installation paths, software of the entries, serial data entries.
    [Collection("ConnectionManager")]
    public class AddOnTests
    {
        public AddOnTests()
        {
            Assert.Equal(0, Program.Run(new StringReader(string.Empty), new StringWriter()));
            CoreServices.Initialize();
        }

        [Fact]
        public void ClientInstallationPathIsFoundThroughItsEntryTypeAndResolvedFromTheOptions()
        {
            InstallationPathInfo mstsc = ClientInstallationPaths.MSRDP;
            Assert.Contains(InstallationPathManager.Paths, p => p.Name == mstsc.Name);

            string folder = Path.Combine(Path.GetTempPath(), "rdm-client-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            InstallationPathManager.Save(InstallationPathManager.Find(mstsc.Name), folder, null);

            Assert.Equal(folder, Kernel.InstallationPathService.GetPath(mstsc.Name, true, false, false));
            Assert.False(Kernel.InstallationPathService.EnsureConfigured(mstsc.Name, false));

            File.WriteAllText(Path.Combine(folder, mstsc.CheckFileNames[0]), string.Empty);
            Assert.True(Kernel.InstallationPathService.EnsureConfigured(mstsc.Name, false));
        }

        [Fact]
        public void SoftwareOfTheInformationEntriesIsListedOnce()
        {
            var entries = new[] { "Office|en", "Office|fr", "Visio|en", "|" }.Select(s =>
            {
                var c = new Connection { ConnectionType = ConnectionType.Data };
                c.DataEntry.Software = s.Split('|')[0];
                c.DataEntry.SoftwareLanguage = s.Split('|')[1];
                return c;
            }).Concat(new[] { new Connection { ConnectionType = ConnectionType.RDPConfigured } }).ToArray();

            Assert.Equal(new[] { "Office", "Visio" }, SoftwareManager.GetAllSoftwareNames(entries));
            Assert.Equal(new[] { "en", "fr" }, SoftwareManager.GetAllSoftwareLanguages(entries));
        }

        [Fact]
        public void SerialDataEntryKeepsItsSerialsOnePerWindowsLine()
        {
            var configuration = new SerialDataEntryConfiguration { Software = "Office", Serial = "AAA-111\nBBB-222" };
            var read = SerialDataEntryConfiguration.FromXml(configuration.ToXml());

            Assert.Equal("Office", read.Software);
            Assert.Equal("AAA-111\r\nBBB-222", read.Serial);
            Assert.Equal("AAA-111", read.FirstSerial);
        }
    }
}
