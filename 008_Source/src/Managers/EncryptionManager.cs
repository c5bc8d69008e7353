using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Encryption, hashing and encrypted files of the application, over EncryptionUtils.
    /// </summary>
    public static class EncryptionManager
    {
        private const string InitVector = "R9m2Dv7kQ4xT1bLs";

        public static string CalculateMD5(byte[] image)
        {
            using (var md5 = MD5.Create())
            {
                return BitConverter.ToString(md5.ComputeHash(image)).Replace("-", string.Empty).ToLowerInvariant();
            }
        }

        public static string CalculateMD5(string value)
        {
            return EncryptionUtils.CreateMD5Hash(value);
        }

        public static string CreateHash(string value)
        {
            return EncryptionUtils.CreateSHAHash(value);
        }

        public static byte[] DecryptBasic(byte[] data, string passPhrase)
        {
            return EncryptionUtils.Decrypt(data, passPhrase);
        }

        public static string DecryptBasic(string cipherText, string passPhrase)
        {
            return EncryptionUtils.Decrypt(cipherText, passPhrase);
        }

        public static string DecryptWithSalt(string cipherText, string passPhrase, string saltValue)
        {
            if (string.IsNullOrEmpty(cipherText))
            {
                return cipherText;
            }

            return Encoding.UTF8.GetString(DecryptWithSalt(Convert.FromBase64String(cipherText), passPhrase, saltValue));
        }

        public static byte[] DecryptWithSalt(byte[] cipherText, string passPhrase, string saltValue)
        {
            return EncryptionUtils.DecryptWithSalt(cipherText, passPhrase, saltValue, InitVector);
        }

        public static string EncryptBasic(string plainText, string passPhrase)
        {
            return EncryptionUtils.Encrypt(plainText, passPhrase);
        }

        public static Stream EncryptBasic(Stream plainText, string passPhrase)
        {
            return EncryptionUtils.Encrypt(plainText, passPhrase);
        }

        public static string EncryptWithSalt(string plainText, string passPhrase, string saltValue)
        {
            return Convert.ToBase64String(EncryptWithSalt(Encoding.UTF8.GetBytes(plainText), passPhrase, saltValue));
        }

        public static byte[] EncryptWithSalt(byte[] plainText, string passPhrase, string saltValue)
        {
            using (var source = new MemoryStream(plainText))
            using (var destination = new MemoryStream())
            {
                EncryptionUtils.EncryptWithSalt(source, destination, passPhrase, saltValue, InitVector);
                return destination.ToArray();
            }
        }

        public static byte[] GenerateKey()
        {
            return EncryptionUtils.AesGenerateKey();
        }

        /// <summary>
        /// Reads an object written by SaveObjectToEncryptedFile on the given machine (this machine when null).
        /// </summary>
        public static T LoadObjectFromEncryptedFile<T>(string fileName, bool createAnInstanceIfNotExists = false, string machineName = null)
        {
            if (!File.Exists(fileName))
            {
                return createAnInstanceIfNotExists ? Activator.CreateInstance<T>() : default(T);
            }

            var content = File.ReadAllBytes(fileName);
            var saltLength = BitConverter.ToInt32(content, 0);
            var salt = Encoding.UTF8.GetString(content, 4, saltLength);
            var data = new byte[content.Length - 4 - saltLength];
            Array.Copy(content, 4 + saltLength, data, 0, data.Length);

            var plain = DecryptWithSalt(data, machineName ?? Environment.MachineName, salt);
            return SerializationManager.LoadObjectFromBytes<T>(plain, createAnInstanceIfNotExists);
        }

        /// <summary>
        /// Writes the object serialized and encrypted with a key bound to this machine and the salt, which the file keeps.
        /// </summary>
        public static void SaveObjectToEncryptedFile(string fileName, object value, string salt, bool ntfsEncrypt)
        {
            var saltBytes = Encoding.UTF8.GetBytes(salt ?? string.Empty);
            var data = EncryptWithSalt(SerializationManager.SaveObjectToBytes(value), Environment.MachineName, salt ?? string.Empty);

            using (var stream = File.Create(fileName))
            {
                stream.Write(BitConverter.GetBytes(saltBytes.Length), 0, 4);
                stream.Write(saltBytes, 0, saltBytes.Length);
                stream.Write(data, 0, data.Length);
            }

            if (ntfsEncrypt)
            {
                File.Encrypt(fileName);
            }
        }

        public static string HashPassword(string password, string salt, string algorithmType)
        {
            return Daldevel.Utils.EncryptionUtils.HashPassword(password, salt, algorithmType);
        }

        public static string CreateHashLegacy(string value)
        {
            return EncryptionUtils.CreateMD5Hash(value);
        }
    }
}
