using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

namespace OnePasswordManagement
{
    /// <summary>
    /// Decrypts items with the master password. A key's "data" is OpenSSL-salted AES-128-CBC under a PBKDF2-SHA1
    /// derivation of the master password; its "validation" is the key encrypted under itself. An item's "encrypted"
    /// field is OpenSSL-salted AES-128-CBC under the key (MD5 key derivation), holding the item's JSON content.
    /// </summary>
    public class KeychainItemDecrypter
    {
        private readonly Dictionary<string, byte[]> _keys = new Dictionary<string, byte[]>();
        private readonly string _password;

        public KeychainItemDecrypter(string password)
        {
            _password = password;
        }

        public JObject Decrypt(JObject storedItem, JObject key)
        {
            var plain = DecryptSalted((string)storedItem["encrypted"], salt => DeriveFromKey(Unlock(key), salt));
            return JObject.Parse(Encoding.UTF8.GetString(plain));
        }

        private byte[] Unlock(JObject key)
        {
            var identifier = (string)key["identifier"];
            if (_keys.TryGetValue(identifier, out var unlocked))
            {
                return unlocked;
            }

            try
            {
                unlocked = DecryptSalted((string)key["data"], salt =>
                {
                    using (var pbkdf2 = new Rfc2898DeriveBytes(Encoding.UTF8.GetBytes(_password), salt, (int)key["iterations"]))
                    {
                        return pbkdf2.GetBytes(32);
                    }
                });
                var validation = DecryptSalted((string)key["validation"], salt => DeriveFromKey(unlocked, salt));
                if (!validation.SequenceEqual(unlocked))
                {
                    unlocked = null;
                }
            }
            catch (CryptographicException)
            {
                unlocked = null;
            }

            if (unlocked == null)
            {
                throw new CryptographicException("The master password is not valid.");
            }
            _keys[identifier] = unlocked;
            return unlocked;
        }

        private static byte[] DeriveFromKey(byte[] key, byte[] salt)
        {
            var derived = new byte[32];
            var block = new byte[0];
            using (var md5 = MD5.Create())
            {
                for (var i = 0; i < 32; i += 16)
                {
                    block = md5.ComputeHash(block.Concat(key).Concat(salt).ToArray());
                    Array.Copy(block, 0, derived, i, 16);
                }
            }
            return derived;
        }

        private static byte[] DecryptSalted(string base64, Func<byte[], byte[]> deriveKeyAndIv)
        {
            var data = Convert.FromBase64String(base64);
            if (data.Length < 16 || Encoding.ASCII.GetString(data, 0, 8) != "Salted__")
            {
                throw new CryptographicException("The data is not in the salted format.");
            }

            var keyAndIv = deriveKeyAndIv(data.Skip(8).Take(8).ToArray());
            using (var aes = Aes.Create())
            using (var decryptor = aes.CreateDecryptor(keyAndIv.Take(16).ToArray(), keyAndIv.Skip(16).Take(16).ToArray()))
            {
                return decryptor.TransformFinalBlock(data, 16, data.Length - 16);
            }
        }
    }
}
