using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Options;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Start;
using Xunit;

namespace RemoteDesktopManager.Tests
{
    [Collection("ConnectionManager")]
    public class SecurityTests : IClassFixture<OnlineServerFixture>
    {
        private readonly OnlineServerFixture online;

        public SecurityTests(OnlineServerFixture online)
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

        /// <summary>A self-signed certificate with its RSA key, as a PKCS#12 file under the password "pw".</summary>
        private static string MakePfx(string folder, string name)
        {
            var key = Path.Combine(folder, name + ".key");
            var cert = Path.Combine(folder, name + ".crt");
            var pfx = Path.Combine(folder, name + ".pfx");
            Run($"req -x509 -newkey rsa:2048 -nodes -keyout {key} -out {cert} -subj /CN={name} -days 2");
            Run($"pkcs12 -export -in {cert} -inkey {key} -out {pfx} -passout pass:pw -keypbe PBE-SHA1-3DES -certpbe PBE-SHA1-3DES -macalg sha1");
            return pfx;
        }

        private static void Run(string arguments)
        {
            using (var process = Process.Start(new ProcessStartInfo("openssl", arguments) { UseShellExecute = false, RedirectStandardError = true }))
            {
                process.StandardError.ReadToEnd();
                process.WaitForExit();
                Assert.Equal(0, process.ExitCode);
            }
        }

        /// <summary>The provider's configuration: a random pass code sealed for the certificate's public key.</summary>
        private static string Configuration(X509Certificate2 certificate)
        {
            var seal = typeof(CertificateSecurityProvider).GetMethod("EncryptHash", BindingFlags.NonPublic | BindingFlags.Static);
            var hash = (string)seal.Invoke(null, new object[] { Guid.NewGuid().ToByteArray(), certificate });
            return SerializationManager.SaveObjectToString(new CertificateSecurityProviderConfiguration { Hash = hash, Thumbprint = certificate.Thumbprint });
        }

        [Fact]
        public void CertificateProvider_EncryptsWithInstalledCertificate_RefusesOther()
        {
            var folder = Path.Combine(Path.GetTempPath(), "rdm-cert-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var installed = MakePfx(folder, "installed");
            var other = new X509Certificate2(MakePfx(folder, "other"), "pw");

            UseConsole("\npw\n");
            Assert.True(CertificateManager.InstallCertificate(installed));
            var certificate = CertificateManager.GetCertificates().Single();
            Assert.True(CertificateManager.IsCertificateHasPrivateKey(certificate.Thumbprint));

            var ds = new XmlConnectionDataSource { Name = "Certified" };
            var configuration = Configuration(certificate);
            var provider = SecurityProviderManager.CreateSecurityProvider(CertificateSecurityProvider.ProviderName);
            Assert.True(provider.Initialize(ds, configuration));
            var entry = new Connection { Name = "Server" };
            var stored = provider.Encrypt(ds, entry);
            Assert.DoesNotContain("Server", stored);

            var reopened = SecurityProviderManager.CreateSecurityProvider(CertificateSecurityProvider.ProviderName);
            Assert.True(reopened.Initialize(ds, configuration));
            Assert.Contains("<Name>Server</Name>", reopened.Decrypt(ds, entry.ID, stored));

            // a certificate that is not installed opens nothing
            Assert.False(SecurityProviderManager.CreateSecurityProvider(CertificateSecurityProvider.ProviderName).Initialize(ds, Configuration(other)));
            Assert.True(CertificateManager.UninstallCertificate(certificate.Thumbprint));
            Assert.Empty(CertificateManager.GetCertificates());
            Directory.Delete(folder, true);
        }

        private RDMOConnectionDataSource Open()
        {
            var ds = new RDMOConnectionDataSource
            {
                ID = Guid.NewGuid(), Name = "Online", Server = online.Url, DataSourceID = online.Server.DataSourceID(OnlineServerFixture.Email),
                UserName = OnlineServerFixture.Email, Password = OnlineServerFixture.Password
            };
            OptionManager.Options.DataSourceList.Add(ds);
            ConnectionManager.DataSource = ds;
            Assert.True(ConnectionManager.RefreshConnections());
            return ds;
        }

        [Fact]
        public void ProviderFollowsDataSourceSettings()
        {
            var first = Open();
            Assert.Equal(NoSecurityProvider.ProviderName, BusinessManager.SecurityProviderService.Provider.Name);
            first.SaveDataSourceSettings(new DataSourceSettings { SecurityProviderName = BasicSecurityProvider.ProviderName });

            var ds = Open();
            Assert.Equal(BasicSecurityProvider.ProviderName, BusinessManager.SecurityProviderService.Provider.Name);
            var entry = new Connection { Name = "Vaulted" };
            Assert.DoesNotContain("Vaulted", BusinessManager.SecurityProviderService.Provider.Encrypt(ds, entry));
            Assert.True(ds.SaveConnection(entry));
            Assert.Equal("Vaulted", Open().GetConnections().Single(c => c.ID == entry.ID).Name);
            SecurityProviderManager.Clear();
        }

        [Fact]
        public void PrivateKey_StoredInCredentialEntry_AppliedThroughService()
        {
            ServiceContainer.Register(typeof(IPrivateKeyService), new PrivateKeyService());
            var folder = Path.Combine(Path.GetTempPath(), "rdm-keys-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var ds = new SQLiteConnectionDataSource { ID = Guid.NewGuid(), Name = "Keys", DatabasePath = Path.Combine(folder, "keys.db") };
            OptionManager.Options.DataSourceList.Add(ds);
            ConnectionManager.DataSource = ds;
            Assert.True(DataSourceManager.UpgradeDatabase());
            Assert.True(ConnectionManager.RefreshConnections());

            var key = ConnectionManager.CreateConnectionInstance(ConnectionType.Credential);
            key.Name = "Deploy key";
            key.Credentials.CredentialType = CredentialResolverConnectionType.PrivateKey;
            key.Credentials.PrivateKey = new DataPrivateKey { PrivateKeyType = PrivateKeyType.PrivateKeyData, PrivateKeyData = "-----BEGIN OPENSSH PRIVATE KEY-----", PrivateKeyPassPhrase = "pp" };
            ConnectionManager.AddConnection(ds, key);
            var user = ConnectionManager.CreateConnectionInstance(ConnectionType.Credential);
            user.Name = "Deployer";
            user.PrivateKeyConnectionID = key.ID.ToString();
            ConnectionManager.AddConnection(ds, user);
            Assert.True(ConnectionManager.RefreshConnections());

            var loaded = ConnectionManager.FindConnection(user.ID);
            Kernel.PrivateKeyService.ApplyPrivateKey(loaded);
            Assert.Equal("pp", loaded.Credentials.PrivateKey.PrivateKeyPassPhrase);
            Assert.Empty(loaded.PrivateKeyConnectionID);
            var file = PrivateKeyManager.CreateTemporaryPrivateKeyFile(loaded.Credentials.PrivateKey.PrivateKeyType, loaded.Credentials.PrivateKey.PrivateKeyData, null);
            Assert.Equal("-----BEGIN OPENSSH PRIVATE KEY-----", File.ReadAllText(file));
            File.Delete(file);
            Directory.Delete(folder, true);
        }

        /// <summary>The authenticator's current six-digit code (RFC 6238, HMAC-SHA1, 30 s) for a base-32 secret.</summary>
        internal static string Totp(string secret)
        {
            var seconds = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            if (seconds % 30 > 25)
            {
                System.Threading.Thread.Sleep(6000);
                seconds = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            }

            var key = new System.Collections.Generic.List<byte>();
            int buffer = 0, bits = 0;
            foreach (var c in secret)
            {
                buffer = buffer << 5 | "ABCDEFGHIJKLMNOPQRSTUVWXYZ234567".IndexOf(c);
                if ((bits += 5) >= 8)
                {
                    key.Add((byte)(buffer >> (bits -= 8)));
                }
            }

            var counter = BitConverter.GetBytes(seconds / 30);
            Array.Reverse(counter);
            var hash = new System.Security.Cryptography.HMACSHA1(key.ToArray()).ComputeHash(counter);
            var offset = hash[19] & 0xF;
            return ((((hash[offset] & 0x7F) << 24) | (hash[offset + 1] << 16) | (hash[offset + 2] << 8) | hash[offset + 3]) % 1000000).ToString("D6");
        }

        [Fact]
        public void ApplicationLock_PasswordThenAuthenticator()
        {
            ServiceContainer.Register(typeof(ILockService), new LockService());
            var ds = new XmlConnectionDataSource { Name = "Local" };
            OptionManager.Options.DataSourceList.Add(ds);
            var lockService = Kernel.LockService;

            lockService.SaveApplicationLogon("app pw");
            lockService.Lock(false);
            Assert.True(lockService.IsLocked);
            Assert.False(lockService.EnsureApplicationUnlocked("wrong"));
            Assert.True(lockService.IsLocked);
            Assert.True(lockService.EnsureApplicationUnlocked("app pw"));
            Assert.False(lockService.IsLocked);

            lockService.GoogleAuthenticatorKey = GoogleAuthenticatorManager.GenerateSecret();
            lockService.Lock(false);
            UseConsole("000000\n");
            Assert.False(lockService.EnsureApplicationUnlocked("app pw"));
            UseConsole(Totp(lockService.GoogleAuthenticatorKey) + "\n");
            Assert.True(lockService.EnsureApplicationUnlocked("app pw"));

            lockService.GoogleAuthenticatorKey = null;
            lockService.ClearApplicationLogon();
            lockService.Lock(false);
            Assert.False(lockService.IsLocked);
        }
    }
}
