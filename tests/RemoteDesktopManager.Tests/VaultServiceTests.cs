using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Start;
using Newtonsoft.Json.Linq;
using Xunit;

namespace RemoteDesktopManager.Tests
{
    // The password-vault services against their local stand-in stores (stubs/Vaults), each signing in (a wrong secret
    // refused), listing the vault's accounts and reading one.
    public class VaultServiceTests
    {
        internal static readonly string Home = Path.Combine(Path.GetTempPath(), "rdm-vaults-" + Guid.NewGuid().ToString("N"));

        public VaultServiceTests()
        {
            CoreServices.Initialize();
            Environment.SetEnvironmentVariable("RDM_VAULT_STORE", Home);
            UseConsole(string.Empty);
        }

        private static void UseConsole(string input)
        {
            ServiceContainer.Register(typeof(IUIService), new ConsoleUIService(new StringReader(input), TextWriter.Null));
        }

        private static JObject Hash(string secret)
        {
            var salt = Guid.NewGuid().ToByteArray();
            using (var pbkdf2 = new Rfc2898DeriveBytes(secret, salt, 1000))
            {
                return new JObject { ["salt"] = Convert.ToBase64String(salt), ["iterations"] = 1000, ["hash"] = Convert.ToBase64String(pbkdf2.GetBytes(32)) };
            }
        }

        /// <summary>Writes the vendor's store of user "ann" (password "pw") with two accounts.</summary>
        internal static void Store(string vendor, JToken firstId, JToken secondId, string extra = null, string value = null, string user = "ann", string password = "m4il")
        {
            var store = new JObject
            {
                ["password"] = Hash("pw"),
                ["accounts"] = new JArray(
                    new JObject { ["id"] = firstId, ["name"] = "Router", ["username"] = "admin", ["password"] = "r0uter", ["url"] = "http://10.0.0.1" },
                    new JObject { ["id"] = secondId, ["name"] = "Mail", ["username"] = user, ["password"] = password })
            };
            if (extra != null)
            {
                store[extra] = extra == "passphrase" ? (JToken)Hash(value) : value;
            }

            Directory.CreateDirectory(Path.Combine(Home, vendor));
            File.WriteAllText(Path.Combine(Home, vendor, "ann.json"), store.ToString());
        }

        [Fact]
        public void LastPass_PasswordThenAuthenticator_SelectsAccount()
        {
            var secret = Daldevel.RemoteDesktopManager.Managers.GoogleAuthenticatorManager.GenerateSecret();
            Store("lastpass", "101", "102", "authenticator", secret);
            ServiceContainer.Register(typeof(ILastPassService), new LastPassService());
            var service = Kernel.LastPassService;

            var credentials = new CredentialsConnection { LastPassAccountName = "ann", LastPassPassword = "wrong", LastPassTwoFactorAuthenticationMode = LastPassTwoFactorAuthenticationType.Authenticator };
            service.Init(credentials);
            Assert.False(service.IsInitialized);

            credentials.LastPassPassword = "pw";
            UseConsole(SecurityTests.Totp(secret) + "\n102\n");
            service.Init(credentials);
            Assert.True(service.IsInitialized);
            Assert.Equal(new[] { "Mail", "Router" }, service.AccountList().Select(a => a.Name).OrderBy(n => n));
            var account = service.SelectLastPassEntry(credentials);
            Assert.Equal("ann:m4il", account.Username + ":" + account.Password);
            Daldevel.RemoteDesktopManager.Managers.LastPassManager.ClearAll();

            // an account without a second factor signs in with its password alone
            Store("lastpass", "101", "102");
            service.Init(new CredentialsConnection { LastPassAccountName = "ann", LastPassPassword = "pw" });
            Assert.True(service.IsInitialized);
            Daldevel.RemoteDesktopManager.Managers.LastPassManager.ClearAll();
        }

        [Fact]
        public void ZohoVault_NeedsPassphrase_FindsAccount()
        {
            Store("zohovault", "z1", "z2", "passphrase", "open sesame");
            ServiceContainer.Register(typeof(IZohoVaultService), new ZohoVaultService());
            var service = Kernel.ZohoVaultService;

            Assert.False(service.InitializeVault("ann", "pw", "wrong"));
            Assert.True(service.InitializeVault("ann", "pw", "open sesame"));
            Assert.Equal(2, service.GetAccounts().Length);
            Assert.Equal("r0uter", service.GetAccount("Z1").Password);
            Assert.Null(service.GetAccount("z3"));
        }

        [Fact]
        public void StickyPassword_SignsIn_FindsAccount()
        {
            Store("stickypassword", 7, 8);
            ServiceContainer.Register(typeof(IStickyPasswordService), new StickyPasswordService());
            var service = Kernel.StickyPasswordService;

            Assert.False(service.Initialize("ann", "wrong"));
            Assert.True(service.Initialize("ann", "pw"));
            Assert.Equal(2, service.GetAccounts().Length);
            Assert.Equal("admin", service.GetAccount(7).Username);
        }

        [Fact]
        public void PasswordBox_PromptedPassword_SelectsAccount()
        {
            Store("passwordbox", "p1", "p2");
            ServiceContainer.Register(typeof(IPasswordBoxService), new PasswordBoxService());
            var service = Kernel.PasswordBoxService;

            var credentials = new CredentialsConnection { PasswordBoxAccountName = "ann", PasswordBoxPassword = "wrong" };
            service.Init(credentials);
            Assert.False(service.IsInitialized);

            credentials.PasswordBoxAlwaysPromptForPassword = true;
            UseConsole("pw\np1\n");
            var account = service.SelectPasswordBoxEntry(credentials);
            Assert.Equal("admin:r0uter", account.Username + ":" + account.Password);
            Assert.Equal(2, service.AccountList().Count());
            Daldevel.RemoteDesktopManager.Managers.PasswordBoxManager.ClearAll();
        }

        [Fact]
        public void TeamPass_ItemCredentialsThroughService()
        {
            var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            probe.Start();
            var port = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            using (var server = new TeamPass.TeamPassServer(port, "k3y"))
            {
                server.Start();
                var host = $"http://127.0.0.1:{port}/";
                TeamPassManagement.TeamPassHelper.Uri = host;
                TeamPassManagement.TeamPassHelper.ApiKey = "k3y";
                var folder = TeamPassManagement.TeamPassHelper.AddFolder("Servers", "0", "0", "0", "0").Result;
                var id = TeamPassManagement.TeamPassHelper.AddItem("db", "s3cret", "", folder, "sa", "", "", new string[0], false).Result;
                ServiceContainer.Register(typeof(ITeamPassService), new TeamPassService());

                var item = Kernel.TeamPassService.GetItem(host, "k3y", id);
                Assert.Equal("sa:s3cret", item[0, 0] + ":" + item[0, 1]);
                Assert.ThrowsAny<Exception>(() => Kernel.TeamPassService.GetItem(host, "wrong", id));
            }
        }
    }
}
