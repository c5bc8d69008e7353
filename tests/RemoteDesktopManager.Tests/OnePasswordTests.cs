using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;
using OnePasswordManagement;
using Xunit;

namespace RemoteDesktopManager.Tests
{
    public class OnePasswordTests : IDisposable
    {
        internal const string Password = "master pw";
        internal readonly string _folder = Path.Combine(Path.GetTempPath(), "keychain-" + Guid.NewGuid().ToString("N"));

        /// <summary>Writes a keychain: one SL5 key under the master password, two folders, four items (one deleted).</summary>
        public OnePasswordTests()
        {
            var dir = Path.Combine(_folder, "default", "1password.keychain");
            Directory.CreateDirectory(dir);
            var key = RandomBytes(1024);
            var salt = RandomBytes(8);
            var validationSalt = RandomBytes(8);
            byte[] master;
            using (var pbkdf2 = new Rfc2898DeriveBytes(Encoding.UTF8.GetBytes(Password), salt, 1000))
            {
                master = pbkdf2.GetBytes(32);
            }
            File.WriteAllText(Path.Combine(dir, "encryptionKeys.js"), new JObject
            {
                ["list"] = new JArray(new JObject
                {
                    ["identifier"] = "K5", ["level"] = "SL5", ["iterations"] = 1000,
                    ["data"] = Salted(key, master, salt),
                    ["validation"] = Salted(key, Md5Derive(key, validationSalt), validationSalt)
                }),
                ["SL5"] = "K5"
            }.ToString());

            var headers = new JArray();
            foreach (var (id, type, name, folderId, deleted) in new[]
            {
                ("F1", "system.folder.Regular", "Work", "", false),
                ("F2", "system.folder.Regular", "Servers", "F1", false),
                ("A", "webforms.WebForm", "Mail", "F1", false),
                ("B", "passwords.Password", "Router", "", false),
                ("C", "passwords.Password", "Old", "", true),
                ("D", "wallet.computer.UnixServer", "mail", "F2", false)
            })
            {
                headers.Add(new JArray(id, type, name, "", 1700000000, folderId, 0, deleted ? "Y" : "N"));
                var itemSalt = RandomBytes(8);
                var stored = new JObject
                {
                    ["uuid"] = id, ["typeName"] = type, ["title"] = name, ["securityLevel"] = "SL5",
                    ["encrypted"] = Salted(Encoding.UTF8.GetBytes(new JObject { ["username"] = "user-" + id, ["password"] = "pw-" + id }.ToString()), Md5Derive(key, itemSalt), itemSalt)
                };
                if (id == "A")
                {
                    stored["keyID"] = "K5";
                }
                File.WriteAllText(Path.Combine(dir, id + ".1password"), stored.ToString());
            }
            File.WriteAllText(Path.Combine(dir, "automatic.json"), headers.ToString());
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void Open_ListsFindsAndNests()
        {
            var keychain = new Keychain(_folder, Password);

            Assert.Equal(6, keychain.Count);
            Assert.Equal("A,B,D", Ids(keychain.All()));
            Assert.Equal("C", Ids(keychain.Deleted()));
            Assert.Equal("A,D", Ids(keychain.FindByName("MAIL")));
            Assert.Equal("B", Ids(keychain.FindByType("passwords.Password")));
            Assert.Equal("F1", Ids(keychain.RootFolders()));
            Assert.Equal("B", Ids(keychain.Unassigned()));
            Assert.Equal("F1", keychain["d"].Folder.Folder.Id);
            Assert.False(keychain.TryGetItem("X", out _));
            Assert.Throws<KeyNotFoundException>(() => keychain["X"]);
        }

        [Fact]
        public void Item_DecryptsWithMasterPassword()
        {
            var keychain = new Keychain(_folder, Password);

            Assert.Equal("pw-A", (string)keychain["A"].GetContent()["password"]);
            Assert.True(keychain.TryGetItem("B", out var item));
            Assert.Equal("pw-B", (string)item.GetContent()["password"]);
        }

        [Fact]
        public void WrongPassword_IsRefused()
        {
            var keychain = new Keychain(_folder, "wrong");

            Assert.Throws<CryptographicException>(() => keychain["B"].GetContent());
        }

        private static string Ids(IEnumerable<KeychainItem> items)
        {
            return string.Join(",", items.Select(i => i.Id).OrderBy(i => i));
        }

        private static byte[] RandomBytes(int count)
        {
            var bytes = new byte[count];
            using (var random = RandomNumberGenerator.Create())
            {
                random.GetBytes(bytes);
            }
            return bytes;
        }

        /// <summary>OpenSSL's key and IV derivation (EVP_BytesToKey, MD5, one round) for AES-128.</summary>
        private static byte[] Md5Derive(byte[] key, byte[] salt)
        {
            using (var md5 = MD5.Create())
            {
                var first = md5.ComputeHash(key.Concat(salt).ToArray());
                return first.Concat(md5.ComputeHash(first.Concat(key).Concat(salt).ToArray())).ToArray();
            }
        }

        /// <summary>OpenSSL's salted format: "Salted__", the salt, then AES-128-CBC.</summary>
        private static string Salted(byte[] plain, byte[] keyAndIv, byte[] salt)
        {
            using (var aes = Aes.Create())
            using (var encryptor = aes.CreateEncryptor(keyAndIv.Take(16).ToArray(), keyAndIv.Skip(16).Take(16).ToArray()))
            {
                var cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);
                return Convert.ToBase64String(Encoding.ASCII.GetBytes("Salted__").Concat(salt).Concat(cipher).ToArray());
            }
        }
    }
}
