using System;
using System.IO;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.Options;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Start;
using Xunit;

namespace RemoteDesktopManager.Tests
{
    [Collection("ConnectionManager")]
    public class OnlineDataSourceTests : IClassFixture<OnlineServerFixture>
    {
        private readonly OnlineServerFixture online;

        public OnlineDataSourceTests(OnlineServerFixture online)
        {
            this.online = online;
            CoreServices.Initialize();
            UseConsole(string.Empty);
            ServiceContainer.Register(typeof(IApplicationService), new ApplicationService());
            ServiceContainer.Register(typeof(ISecurityService), new SecurityService());
            ServiceContainer.Register(typeof(IRegistrationService), new RegistrationService());
            Environment.SetEnvironmentVariable("RDM_INTERNET_CHECK_URL", online.Url + "generate_204");
            OptionManager.ApplyImportedOptions(new Option());
        }

        private static void UseConsole(string input)
        {
            ServiceContainer.Register(typeof(IUIService), new ConsoleUIService(new StringReader(input), TextWriter.Null));
        }

        private RDMOConnectionDataSource OnlineDataSource(string password = OnlineServerFixture.Password)
        {
            return new RDMOConnectionDataSource
            {
                ID = Guid.NewGuid(),
                Name = "Online",
                Server = online.Url,
                DataSourceID = online.Server.DataSourceID(OnlineServerFixture.Email),
                UserName = OnlineServerFixture.Email,
                Password = password
            };
        }

        private static Connection Entry(string name, string host)
        {
            var entry = ConnectionManager.CreateConnectionInstance(ConnectionType.SSH);
            entry.Name = name;
            entry.Host = host;
            return entry;
        }

        [Fact]
        public void OnlineDataSource_SignsIn_SavesLoadsAndDeletesEntries_RefusesWrongPasswordAndLicence()
        {
            var ds = OnlineDataSource();
            OptionManager.Options.DataSourceList.Add(ds);
            ConnectionManager.DataSource = ds;
            Assert.True(ConnectionManager.RefreshConnections());
            Assert.True(ds.IsLogged);

            var router = Entry("Router", "10.0.0.2");
            ConnectionManager.AddConnection(ds, router);
            ConnectionManager.AddConnection(ds, Entry("Switch", "10.0.0.3"));

            var other = OnlineDataSource();
            other.Login();
            Assert.Equal(new[] { "Router", "Switch" }, other.GetConnections().Select(c => c.Name).Intersect(new[] { "Router", "Switch" }).OrderBy(n => n));
            Assert.Equal("10.0.0.2", other.GetConnections().Single(c => c.ID == router.ID).Host);

            Assert.True(ds.DeleteConnection(router));
            Assert.DoesNotContain(other.GetConnections(), c => c.ID == router.ID);
            Assert.Contains(other.GetConnections(), c => c.Name == "Switch");

            // the account's licence answer refuses any key
            Assert.Equal(RDMOApplyLicenseResult.InvalidLicenseKey, ds.ApplyLicense("ANY-KEY"));

            // a wrong password, given again at the prompt, is refused
            UseConsole(OnlineServerFixture.Email + "\nwrong\n");
            var refused = OnlineDataSource("wrong");
            Assert.Throws<ActionFailedRetryException>(() => refused.Login());
            Assert.False(refused.IsLogged);
        }

        [Fact]
        public void OnlineDataSource_KeepsAttachmentsAndActivityLogs()
        {
            var ds = OnlineDataSource();
            ds.Login();
            var entry = Entry("Files", "10.0.4.1");
            Assert.True(ds.SaveConnection(entry));

            var item = new AttachmentItem { ID = Guid.NewGuid(), ConnectionID = entry.ID, Title = "Notes" };
            ds.Attachment.SaveAttachment(item, "/tmp/notes.txt", new byte[] { 1, 2, 3 });
            var saved = ds.Attachment.GetAttachments(entry).Single();
            Assert.Equal("notes.txt", saved.Filename);
            Assert.Equal(new byte[] { 1, 2, 3 }, ds.Attachment.GetDocument(saved));
            ds.Attachment.DeleteAttachment(saved);
            Assert.Empty(ds.Attachment.GetAttachments(entry));

            var resultID = Guid.NewGuid();
            ds.Log.LogConnectionOpened(new LogConnectionOpenedInfo(entry, ds.DataSourceID, null, "Opened", OnlineServerFixture.Email, resultID));
            Assert.Equal(resultID, ds.Log.GetOpenedConnections().Single(l => l.ConnectionID == entry.ID).ID);
            Assert.Equal("Files", ds.Log.GetLog(new LogFilter { ConnectionID = entry.ID }).Single().ConnectionName);
            ds.Log.LogConnectionClosed(new LogConnectionClosedInfo { ResultID = resultID.ToString(), EndDateTime = DateTime.Now });
            Assert.DoesNotContain(ds.Log.GetOpenedConnections(), l => l.ConnectionID == entry.ID);
        }

        [Fact]
        public void OnlineDrive_UploadsTheVault_DownloadsItsChanges_KeepsTheLocalCopyWhenUnchanged()
        {
            var drive = new DaldevelOnlineDriveConnectionDataSource { ID = Guid.NewGuid(), Name = "Drive", Server = online.Url, FileName = "vault-" + Guid.NewGuid().ToString("N") + ".rdm", UserName = OnlineServerFixture.Email, Password = OnlineServerFixture.Password };
            drive.Login();
            Assert.True(drive.IsLogged);
            Assert.Empty(drive.GetConnections());

            Assert.True(drive.SaveConnection(Entry("Web", "10.0.1.1")));
            var file = online.Server.DriveFile(OnlineServerFixture.Email, drive.FileName);
            Assert.Equal("Web", ((Connection[])SerializationManager.LoadObjectFromString(File.ReadAllText(file), typeof(Connection[]), false)).Single().Name);

            // a change made elsewhere is newer than the local copy: it is downloaded
            File.WriteAllText(file, SerializationManager.SaveObjectToString(new[] { Entry("Mail", "10.0.1.2") }));
            File.SetLastWriteTimeUtc(file, new DateTime(DateTime.UtcNow.AddMinutes(1).Ticks / TimeSpan.TicksPerSecond * TimeSpan.TicksPerSecond, DateTimeKind.Utc));
            Assert.Equal("Mail", drive.GetConnections().Single().Name);

            // not modified since the download: the local copy stands even when the server's file is rewritten with the same date
            var date = File.GetLastWriteTimeUtc(file);
            File.WriteAllText(file, SerializationManager.SaveObjectToString(new[] { Entry("Ignored", "10.0.1.3") }));
            File.SetLastWriteTimeUtc(file, date);
            Assert.Equal("Mail", drive.GetConnections().Single().Name);
        }

        [Fact]
        public void PrivateVaultOnTheOnlineDrive_IsKeptEncryptedWithItsMasterKey()
        {
            var vault = new PrivateVaultDaldevelOnlineDriveConnectionDataSource
            {
                ID = Guid.NewGuid(), PrivateVaultMode = true, MasterKeyPassword = "vault-key", Server = online.Url, FileName = "private-" + Guid.NewGuid().ToString("N") + ".rdm",
                UserName = OnlineServerFixture.Email, Password = OnlineServerFixture.Password
            };
            vault.Login();
            Assert.True(vault.SaveConnection(Entry("Bank", "10.0.2.1")));
            var file = online.Server.DriveFile(OnlineServerFixture.Email, vault.FileName);
            Assert.DoesNotContain("Bank", File.ReadAllText(file));

            // read back from the server's copy, decrypted with the master key
            File.SetLastWriteTimeUtc(file, new DateTime(DateTime.UtcNow.AddMinutes(1).Ticks / TimeSpan.TicksPerSecond * TimeSpan.TicksPerSecond, DateTimeKind.Utc));
            Assert.Equal("Bank", vault.GetConnections().Single().Name);
        }

        [Fact]
        public void OnlineBackup_IsWrittenAndRestored()
        {
            OptionManager.Options.RDMOUrl = online.Url;
            OptionManager.Options.RDMOUserName = OnlineServerFixture.Email;
            OptionManager.Options.RDMOPassword = OnlineServerFixture.Password;
            var service = new RDMOService();
            var ds = new XmlConnectionDataSource { ID = Guid.NewGuid(), Name = "Local", OnlineBackupDataSourceName = "Local-" + Guid.NewGuid().ToString("N") };
            var entries = new[] { Entry("Backup", "10.0.3.1") };

            Assert.Equal(RDMOSaveBackupResult.Success, service.Backup(ds, SerializationManager.SaveObjectToString(entries), 1, 1, true));
            Assert.True(service.IsLogged);
            var history = service.GetBackupHistory(ds.OnlineBackupDataSourceName).Single();
            Assert.Equal(1, history.EntryCount);
            var restored = service.Restore(ds.OnlineBackupDataSourceName, history.ID);
            Assert.Equal("10.0.3.1", restored.Single().Host);
            Assert.True(new BackupService().IsExpired); // no online backup subscription
        }
    }
}
