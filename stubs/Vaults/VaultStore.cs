// Stands in for the account stores of the password-vault services that LastPass, Zoho Vault, Sticky Password and
// PasswordBox keep online: one JSON file per vault user under $RDM_VAULT_STORE/<vendor>/<user>.json (default
// ~/.local/share/rdm-vaults), holding the PBKDF2 hash of the user's password (and of the Zoho passphrase), the
// authenticator secret or Yubikey ID of a user who signs in with a second factor, and the vault's accounts.
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Newtonsoft.Json.Linq;

namespace VaultStandIns
{
    internal sealed class VaultStore
    {
        private readonly JObject data;

        private VaultStore(JObject data)
        {
            this.data = data;
        }

        public static string Folder(string vendor)
        {
            var home = Environment.GetEnvironmentVariable("RDM_VAULT_STORE");
            if (string.IsNullOrEmpty(home))
            {
                home = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "rdm-vaults");
            }

            return Path.Combine(home, vendor);
        }

        /// <summary>The user's store, or null when the vendor has no such user.</summary>
        public static VaultStore Find(string vendor, string user)
        {
            var file = Path.Combine(Folder(vendor), (user ?? string.Empty).ToLowerInvariant() + ".json");
            return File.Exists(file) ? new VaultStore(JObject.Parse(File.ReadAllText(file))) : null;
        }

        public JObject[] Accounts => ((JArray)data["accounts"] ?? new JArray()).Cast<JObject>().ToArray();

        public string AuthenticatorSecret => (string)data["authenticator"];

        public string YubikeyId => (string)data["yubikey"];

        public bool CheckPassword(string password)
        {
            return Check("password", password);
        }

        public bool CheckPassphrase(string passphrase)
        {
            return Check("passphrase", passphrase);
        }

        private bool Check(string name, string secret)
        {
            var stored = (JObject)data[name];
            if (stored == null || secret == null)
            {
                return false;
            }

            using (var pbkdf2 = new Rfc2898DeriveBytes(secret, Convert.FromBase64String((string)stored["salt"]), (int)stored["iterations"]))
            {
                return Convert.ToBase64String(pbkdf2.GetBytes(32)) == (string)stored["hash"];
            }
        }

        /// <summary>The authenticator's code of the current 30-second step (RFC 6238, HMAC-SHA1, six digits).</summary>
        public static string AuthenticatorCode(string secret)
        {
            var key = new System.Collections.Generic.List<byte>();
            int buffer = 0, bits = 0;
            foreach (var c in secret.ToUpperInvariant().TrimEnd('='))
            {
                buffer = buffer << 5 | "ABCDEFGHIJKLMNOPQRSTUVWXYZ234567".IndexOf(c);
                if ((bits += 5) >= 8)
                {
                    key.Add((byte)(buffer >> (bits -= 8)));
                }
            }

            var counter = BitConverter.GetBytes(DateTimeOffset.UtcNow.ToUnixTimeSeconds() / 30);
            Array.Reverse(counter);
            using (var hmac = new HMACSHA1(key.ToArray()))
            {
                var hash = hmac.ComputeHash(counter);
                var offset = hash[hash.Length - 1] & 0xF;
                var code = ((hash[offset] & 0x7F) << 24 | hash[offset + 1] << 16 | hash[offset + 2] << 8 | hash[offset + 3]) % 1000000;
                return code.ToString("D6");
            }
        }
    }
}
