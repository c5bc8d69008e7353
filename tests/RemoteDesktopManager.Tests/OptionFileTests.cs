using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Options;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Services.Managers;
using Daldevel.RemoteDesktopManager.Start;
using Xunit;

namespace RemoteDesktopManager.Tests
{
    [Collection("ConnectionManager")]
    public class OptionFileTests
    {
        private readonly IOptionService service;

        public OptionFileTests()
        {
            CoreServices.Initialize();
            ServiceContainer.Register(typeof(IOptionService), new OptionService());
            ServiceContainer.Register(typeof(IUIService), new ConsoleUIService(new StringReader(string.Empty), TextWriter.Null));
            service = BusinessManager.OptionService;
            OptionManager.ApplyImportedOptions(new Option());
        }

        [Fact]
        public void OptionsAndTheirDataSourcesAreSavedEncryptedAndLoadedBack()
        {
            var options = OptionManager.Options;
            options.DataSourceList.Add(new XmlConnectionDataSource { Name = "Local", FileName = "/tmp/entries.xml" });
            options.DataSourceList.Add(new FtpConnectionDataSource { Name = "Ftp", Path = "/rdm/entries.xml" });
            options.DataSourceList.Add(new DropBoxConnectionDataSource { Name = "Box" });
            options.DataSourceList.Add(new MySQLConnectionDataSource { Name = "Office", Host = "127.0.0.1", Database = "rdm" });
            options.DataSourceList.Add(new SQLiteConnectionDataSource { Name = "Lite", DatabasePath = "/tmp/entries.db" });
            options.DataSourceList.Add(new WebDavConnectionDataSource { Name = "Dav", Host = "127.0.0.1" });
            options.DataSourceList.Add(new GoogleDriveConnectionDataSource { Name = "Drive" });
            options.ClearClipboardDelay = 25;
            service.EncryptionInfo = "master key info";
            service.SaveOptions();

            Assert.DoesNotContain("master key info", File.ReadAllText(FileManager.CurrentOptionFileName));
            options.ClearClipboardDelay = 3;
            options.DataSourceList.Clear();
            service.LoadOptions();

            var loaded = OptionManager.Options;
            Assert.Equal(25, loaded.ClearClipboardDelay);
            Assert.Equal("master key info", service.EncryptionInfo);
            Assert.Equal(new[] { "Box:DropBoxConnectionDataSource", "Dav:WebDavConnectionDataSource", "Drive:GoogleDriveConnectionDataSource", "Ftp:FtpConnectionDataSource", "Lite:SQLiteConnectionDataSource", "Local:XmlConnectionDataSource", "Office:MySQLConnectionDataSource" },
                loaded.DataSources.Select(d => d.Name + ":" + d.GetType().Name));
            Assert.Equal("/rdm/entries.xml", loaded.DataSources.OfType<FtpConnectionDataSource>().Single().Path);
            Assert.Equal("rdm", loaded.DataSources.OfType<MySQLConnectionDataSource>().Single().Database);
            Assert.Equal("/tmp/entries.db", loaded.DataSources.OfType<SQLiteConnectionDataSource>().Single().DatabasePath);
        }

        [Fact]
        public void TheApplicationLockSetInOneRunLocksTheNext()
        {
            OptionManager.Options.DataSourceList.Add(new XmlConnectionDataSource { Name = "Local" });
            Kernel.LockService.SaveApplicationLogon("app pw");

            // each start begins with nothing in memory but the options file; the first save of the second run keeps the lock
            ProtocolManager.VersionStamp = null;
            service.LoadOptions();
            service.SaveOptions();
            ProtocolManager.VersionStamp = null;
            service.LoadOptions();

            Assert.True(Kernel.LockService.CanLockApplication);
            Kernel.LockService.Lock(false);
            Assert.True(Kernel.LockService.IsLocked);
            Assert.False(Kernel.LockService.EnsureApplicationUnlocked("wrong"));
            Assert.True(Kernel.LockService.EnsureApplicationUnlocked("app pw"));
            Assert.False(Kernel.LockService.IsLocked);
            Kernel.LockService.ClearApplicationLogon();
        }

        [Fact]
        public void ADamagedOptionsFileIsRecoveredFromItsBackup()
        {
            OptionManager.Options.ClearClipboardDelay = 42;
            service.SaveOptions();
            service.SaveOptions();
            var cipher = Convert.FromBase64String(File.ReadAllText(FileManager.CurrentOptionFileName));
            for (int i = cipher.Length / 2; i < cipher.Length / 2 + 32; i++)
            {
                cipher[i] ^= 0x5A;
            }
            File.WriteAllText(FileManager.CurrentOptionFileName, Convert.ToBase64String(cipher));

            service.LoadOptions();

            Assert.Equal(42, OptionManager.Options.ClearClipboardDelay);
        }

        [Fact]
        public void OptionsOfAnOlderVersionAreUpgradedOnLoad()
        {
            var options = OptionManager.Options;
            options.OptionMigrationVersion = null;
            options.BatchOpenWaitInterval = 500;
            options.RegistrationSerial = "XXXXX-XXXXX-XXXXX-XXXXX-XXXXX";
            options.Templates.Add(new Connection { Name = "Shared RDP", ConnectionType = ConnectionType.RDPConfigured, SharedTemplate = true });
            service.SaveOptions();

            service.LoadOptions();

            var upgraded = OptionManager.Options;
            Assert.Equal(1, upgraded.BatchOpenWaitInterval);
            Assert.Equal(string.Empty, upgraded.RegistrationSerial);
            Assert.True(upgraded.Templates.Single().LocalTemplate);
            Assert.False(upgraded.Templates.Single().SharedTemplate);
            Assert.Equal(ApplicationManager.Version, upgraded.OptionMigrationVersion);
        }

        [Fact]
        public void TheRestartSnapshotHoldsTheDataSourceLocationAndNoOtherOption()
        {
            var before = RestartOptions.Current.ToString();

            OptionManager.Options.ClearClipboardDelay++;
            OptionManager.Options.DataSourceList.Add(new XmlConnectionDataSource { Name = "Other" });

            Assert.Equal(before, RestartOptions.Current.ToString());
            Assert.Contains("<DataSourceLocation>APPLICATION_DIRECTORY</DataSourceLocation>", before);
        }

        [Fact]
        public void LayoutIsSavedRestoredAndADamagedOneIgnored()
        {
            LayoutManager.SaveLayout(new List<string> { "Navigation:Left:250", "Dashboard:Top" });

            Assert.Equal(new[] { "Navigation:Left:250", "Dashboard:Top" }, LayoutManager.LoadLayout<List<string>>());
            Assert.StartsWith(Path.GetTempPath(), FileManager.CurrentOptionLayoutFileName);

            File.WriteAllText(FileManager.CurrentOptionLayoutFileName, "<damaged");
            Assert.Null(LayoutManager.LoadLayout<List<string>>());
        }
    }
}
