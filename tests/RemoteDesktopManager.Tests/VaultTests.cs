using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Services;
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
    }
}
