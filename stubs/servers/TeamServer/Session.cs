// Stands in for the team server: one logged-in session and its AES session key.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace TeamServer
{
    public class Session
    {
        public Session(string userName, byte[] key)
        {
            UserName = userName;
            Key = key;
        }

        public string UserName { get; }

        /// <summary>The repository the session works in: the one it last loaded, at first the default one.</summary>
        public string RepositoryID { get; set; } = TeamServer.DefaultRepositoryID;

        /// <summary>The AES key sent at login under the server's RSA key; null after a legacy login.</summary>
        public byte[] Key { get; }

        public byte[] Decrypt(byte[] data)
        {
            return Key == null || data == null ? data : AesDecrypt(data, Key);
        }

        public byte[] Encrypt(byte[] data)
        {
            return Key == null || data == null ? data : AesEncrypt(data, Key);
        }

        /// <summary>Hex of the encrypted UTF-8 text, as the client's string form expects.</summary>
        public string Decrypt(string hex)
        {
            return Key == null || hex == null ? hex : Encoding.UTF8.GetString(AesDecrypt(FromHex(hex), Key));
        }

        public string Encrypt(string text)
        {
            return Key == null || text == null ? text : ToHex(AesEncrypt(Encoding.UTF8.GetBytes(text), Key));
        }

        /// <summary>IV (16 bytes) followed by AES-CBC-PKCS7 cipher text.</summary>
        public static byte[] AesDecrypt(byte[] data, byte[] key)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = key;
                aes.IV = Slice(data, 0, 16);
                using (var decryptor = aes.CreateDecryptor())
                {
                    return decryptor.TransformFinalBlock(data, 16, data.Length - 16);
                }
            }
        }

        public static byte[] AesEncrypt(byte[] data, byte[] key)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = key;
                aes.GenerateIV();
                using (var encryptor = aes.CreateEncryptor())
                using (var memory = new MemoryStream())
                {
                    memory.Write(aes.IV, 0, aes.IV.Length);
                    var cipher = encryptor.TransformFinalBlock(data, 0, data.Length);
                    memory.Write(cipher, 0, cipher.Length);
                    return memory.ToArray();
                }
            }
        }

        public static byte[] FromHex(string hex)
        {
            var bytes = new byte[hex.Length / 2];
            for (var i = 0; i < bytes.Length; i++)
            {
                bytes[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            }

            return bytes;
        }

        public static string ToHex(byte[] bytes)
        {
            return BitConverter.ToString(bytes).Replace("-", "");
        }

        private static byte[] Slice(byte[] data, int start, int length)
        {
            var part = new byte[length];
            Array.Copy(data, start, part, 0, length);
            return part;
        }
    }
}
