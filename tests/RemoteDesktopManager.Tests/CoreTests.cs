using System;
using System.IO;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Xunit;

namespace RemoteDesktopManager.Tests
{
    public class CoreTests
    {
        public CoreTests()
        {
            CoreServices.Initialize();
        }

        [Fact]
        public void LogsAreWrittenToTheLocalLogAndReadBack()
        {
            var marker = Guid.NewGuid().ToString("N");
            Kernel.LogService.LogError("error " + marker);
            ServiceContainer.Resolve<ILocalLogService>().InsertLog(LocalLogType.Warning, "warning " + marker);

            var lines = File.ReadAllLines(LocalLogManager.LogFileName);
            Assert.Contains(lines, l => l.EndsWith("\tError\terror " + marker));
            Assert.Contains(lines, l => l.EndsWith("\tWarning\twarning " + marker));
        }

        [Fact]
        public void EncryptionWithAKeyAndASaltRoundTripsAndHashes()
        {
            var service = Kernel.EncryptionService;
            var cipher = service.EncryptBasic("secret text", "key-1");
            Assert.NotEqual("secret text", cipher);
            Assert.Equal("secret text", service.DecryptBasic(cipher, "key-1"));

            var salted = service.EncryptWithSalt("salted text", "pass", "salt-value");
            Assert.Equal("salted text", service.DecryptWithSalt(salted, "pass", "salt-value"));
            Assert.NotEqual(salted, service.EncryptWithSalt("salted text", "pass", "other-salt"));

            Assert.Equal(service.CreateHash("abc"), service.CreateHash("abc"));
            Assert.NotEqual(service.CreateHash("abc"), service.CreateHash("abd"));
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", service.CalculateMD5("abc"));
        }

        [Fact]
        public void EncryptedFileRoundTrips()
        {
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".bin");
            Kernel.EncryptionService.SaveObjectToEncryptedFile(file, new CountrySample { Code = "CA" }, "file-salt", false);
            Assert.DoesNotContain("CA", File.ReadAllText(file));
            Assert.Equal("CA", Kernel.EncryptionService.LoadObjectFromEncryptedFile<CountrySample>(file, false).Code);
            File.Delete(file);
        }

        [Fact]
        public void ConnectionStringsAreBuiltAndUpdated()
        {
            var service = ServiceContainer.Resolve<IConnectionStringService>();
            var built = service.UpdateConnectionStringToNewValue("Data Source=db1", service.UserIdParamNames, "sa", ConnectionStringDataProviderType.SqlProvider);
            Assert.Contains("User ID=sa", built);
            var updated = service.UpdateConnectionStringToNewValue(built, service.UserIdParamNames, "admin", ConnectionStringDataProviderType.SqlProvider);
            Assert.Contains("User ID=admin", updated);
            Assert.DoesNotContain("=sa", updated);
            var removed = service.UpdateConnectionStringToNewValue(updated, service.PasswordParamNames, null, ConnectionStringDataProviderType.SqlProvider);
            Assert.DoesNotContain("Password", removed);

            foreach (var name in service.DataProviderDisplayNames)
            {
                Assert.Equal(name, service.GetDataProviderDisplayNameFromType(service.GetDataProviderTypeFromDisplayName(name)));
            }
        }

        [Fact]
        public void CountriesAreListedAndLookedUp()
        {
            var service = ServiceContainer.Resolve<ICountryService>();
            Assert.True(service.Countries.Count > 200);
            Assert.Equal("DE", service.GetCountryCode("germany"));
            Assert.Equal("United States", service.GetCountryName("us"));
            Assert.Equal(string.Empty, service.GetCountryName("??"));
        }

        public class CountrySample
        {
            public string Code { get; set; }
        }
    }
}
