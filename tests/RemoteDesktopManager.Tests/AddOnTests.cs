using System;
using System.IO;
using System.Linq;
using Client;
using Core.ConnectionTypeDescriptors.AddOns;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Start;
using global::RemoteDesktopManager.AddOn;
using global::RemoteDesktopManager.AddOn.OfficeAddOn;
using global::RemoteDesktopManager.AddOn.SecureCRTAddOn;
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
        public void BuiltInAddOnsAreCataloguedAndTheirEntryTypesRegistered()
        {
            var names = Kernel.ConnectionTypeService.Descriptors.OfType<AddOnConnectionTypeDescriptor>().Select(d => d.Name).ToArray();
            Assert.Subset(new System.Collections.Generic.HashSet<string>(names), new System.Collections.Generic.HashSet<string> { "Office Viewer", "PDF Viewer", "Visio Viewer", "SecureCRT", "Text/Note", "Windows Explorer", "Azure Storage" });

            Assert.Equal("Office Viewer", Kernel.AddOnService.AddOnName(new Guid(OfficeAddOn.ADDON_ID).ToString()));
            Assert.Equal("SecureCRT", Kernel.AddOnService.AddOnName(SecureCRTAddOn.ADDON_ID));
            Assert.Equal(AddOnInfo.AddOnType.DataEntryAddOn, AddOnManager.GetAddOnInfo(SerialDataEntryAddOn.ADDON_ID).Type);
        }

        [Fact]
        public void AnAddOnRegisteredTwiceIsRefused()
        {
            var output = new StringWriter();
            ServiceContainer.Register(typeof(IUIService), new ConsoleUIService(new StringReader(string.Empty), output));
            int count = Kernel.ConnectionTypeService.Descriptors.Length;

            AddOnManager.RegisterIntegrated(new OfficeAddOn());

            Assert.Equal(count, Kernel.ConnectionTypeService.Descriptors.Length);
            Assert.Contains("Office Viewer", output.ToString());
        }

        [Fact]
        public void AddOnKeepsItsSettingsAndEncryptsItsData()
        {
            var id = new Guid(SecureCRTAddOn.ADDON_ID);
            Assert.True(AddOnServices.Instance.SaveGlobalAddOnSettings(id, "<Sessions>/srv/crt</Sessions>"));
            Assert.Equal("<Sessions>/srv/crt</Sessions>", AddOnServices.Instance.GetGlobalAddOnSettings(id));

            string secret = Kernel.AddOnService.Encrypt("p@ss", SecureCRTAddOn.ADDON_ID);
            Assert.NotEqual(secret, Kernel.AddOnService.Encrypt("p@ss", OfficeAddOn.ADDON_ID));
            Assert.Equal("p@ss", Kernel.AddOnService.Decrypt(secret, SecureCRTAddOn.ADDON_ID));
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
            Assert.Equal(Path.Combine(folder, mstsc.CheckFileNames[0]), ClientDefinition.DefaultClientLocation);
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
