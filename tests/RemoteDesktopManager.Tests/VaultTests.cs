using System.IO;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Xunit;

namespace RemoteDesktopManager.Tests
{
    public class VaultTests
    {
        [Fact]
        public void OnePassword_SelectsEntryIntoCredentials()
        {
            using (var keychain = new OnePasswordTests())
            {
                var service = new OnePasswordService();
                var credentials = new CredentialsConnection { OnePasswordDatabase = keychain._folder, OnePasswordMasterPassword = OnePasswordTests.Password, OnePasswordEntry = "Router" };

                Assert.Equal("B", service.SelectOnePasswordEntry(credentials).Id);
                Assert.Equal("user-B:pw-B", credentials.UserName + ":" + credentials.Password);
                Assert.Equal(keychain._folder, service.GetKeyChain(keychain._folder).Folder);
            }
        }

        [Fact]
        public void SharedPassword_ProtectsDataSource()
        {
            CoreServices.Initialize();
            var ds = new XmlConnectionDataSource { Name = "Shared" };
            var configuration = SerializationManager.SaveObjectToString(new SharedPasswordSecurityProviderConfiguration("s3cret"));
            var entry = new Connection { Name = "Server" };

            var provider = new SharedPasswordSecurityProvider();
            Assert.False(provider.Initialize(ds, new SharedPasswordSecurityProviderConfigurationResult(ds, "wrong", configuration)));
            var right = new SharedPasswordSecurityProviderConfigurationResult(ds, "s3cret", configuration);
            Assert.True(provider.Initialize(ds, right));
            var stored = provider.Encrypt(ds, entry);
            Assert.DoesNotContain("Server", stored);

            right.Persist();
            var reopened = new SharedPasswordSecurityProvider();
            Assert.True(reopened.Initialize(ds, configuration));
            Assert.Contains("<Name>Server</Name>", reopened.Decrypt(ds, entry.ID, stored));
            File.Delete(Path.Combine(FileManager.GetDataSourcesDirectory(), ds.ID + ".sharedKey"));
        }

        [Fact]
        public void SharedPasswordLegacy_ChecksStamp()
        {
            CoreServices.Initialize();
            var ds = new XmlConnectionDataSource { Name = "Legacy" };
            var stamp = BusinessManager.EncryptionService.EncryptWithSalt("STAMP_PLACEHOLDER", SharedPasswordSecurityProviderLegacy.PreparePassphrase("s3cret").FromSecureString(), System.Guid.Empty.ToString());
            var entry = new Connection { Name = "Server" };

            Assert.False(SharedPasswordSecurityProviderLegacy.Validate(stamp, SharedPasswordSecurityProviderLegacy.PreparePassphrase("wrong")));
            Assert.True(SharedPasswordSecurityProviderLegacy.SaveKeyData(ds, "s3cret"));
            var provider = new SharedPasswordSecurityProviderLegacy();
            Assert.True(provider.Initialize(ds, SerializationManager.SaveObjectToString(new SharedPasswordSecurityProviderConfigurationLegacy(stamp))));
            Assert.Contains("<Name>Server</Name>", provider.Decrypt(ds, entry.ID, provider.Encrypt(ds, entry)));
            File.Delete(Path.Combine(FileManager.GetDataSourcesDirectory(), ds.ID + ".sharedKey"));
        }
    }
}
