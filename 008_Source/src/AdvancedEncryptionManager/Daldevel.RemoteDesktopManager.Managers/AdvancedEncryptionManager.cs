using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Daldevel.Utils;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Manages AdvancedEncryption
    /// </summary>
    public static class AdvancedEncryptionManager
    {
        private static RNGCryptoServiceProvider m_rng;
        private static RNGCryptoServiceProvider rng
        {
            get
            {
                if (m_rng == null)
                {
                    m_rng = new RNGCryptoServiceProvider();
                }
                return m_rng;
            }
        }

        /// <summary>
        /// Previous master key, kept when a new EncryptionInfo is generated.
        /// </summary>
        public static byte[] OldMasterkey { get; set; }

        /// <summary>
        /// Current password used to encrypt and decrypt
        /// </summary>
        static byte[] Masterkey { get; set; }

        // Default Values
        private const int DefaultDeriveKeyIterationCount = 132;
        private const int DefaultKeySize = 256;
        private const int fApplicationPasswordKeyDeriveLoopIteration = 131;
        private const int fApplicationPasswordKeyDeriveLoopIterationInfo = 1132;
        private const int fApplicationPasswordKeyDeriveLoopIteration2 = 256;
        private const int BruteIterations = 100000;
        private const int BruteIterationsInfo = 13242;
        private const int BruteForceLoop = 5;
        private const int SaltKeyIterationDefault = 1000;
        private const int dInitialKeyDefaultSize = 32;
        private const int dSaltSize = 16;

        /// <summary>
        /// Encrypt Unicode String with password
        /// </summary>
        /// <param name="plainText">String to be encrypted</param>
        /// <param name="password">String used to encrypt the data</param>
        /// <returns>Encrypted data</returns>
        public static string AdvancedEncrypt(string plainText, string password)
        {
            if (string.IsNullOrEmpty(plainText))
            {
                return string.Empty;
            }

            return StringUtils.ByteArrayToHexString(AdvancedEncrypt(Encoding.Unicode.GetBytes(plainText), password));
        }

        /// <summary>
        /// Encrypt Unicode String with key
        /// </summary>
        /// <param name="plainText">String to be encrypted</param>
        /// <param name="key">SecureKey used to encrypt the data</param>
        /// <returns>Encrypted data</returns>
        public static string AdvancedEncrypt(string plainText, byte[] key)
        {
            if (string.IsNullOrEmpty(plainText))
            {
                return string.Empty;
            }

            return StringUtils.ByteArrayToHexString(AdvancedEncrypt(Encoding.Unicode.GetBytes(plainText), key));
        }

        /// <summary>
        /// Encrypt binary data with a password.
        /// </summary>
        /// <param name="data">Data to be encrypted</param>
        /// <param name="password">Password used to encrypt the data</param>
        /// <returns>Encrypted data</returns>
        public static byte[] AdvancedEncrypt(byte[] data, string password)
        {
            if (data == null)
            {
                return null;
            }

            if (password == null)
            {
                password = string.Empty;
            }

            const int derivationIterations = 12321; // Can be modified with no impacts
            const int saltSize = dInitialKeyDefaultSize;

            using (var PKCS5 = new Rfc2898DeriveBytes(password, saltSize, derivationIterations))
            {
                // Create random salt and key
                var salt = PKCS5.Salt;
                var key = PKCS5.GetBytes(saltSize);

                // Encrypt data, Random IV is set on AesWithIVEncrypt function
                var encryptedBytes = EncryptionUtils.AesWithIVEncrypt(data, key);

                // Create encryption header
                var version = BitConverter.GetBytes(1);
                var iterations = BitConverter.GetBytes(derivationIterations);

                if (BitConverter.IsLittleEndian)
                {
                    Array.Reverse(version);
                    Array.Reverse(iterations);
                }

                var finalArray = new byte[version.Length + salt.Length + iterations.Length + encryptedBytes.Length];
                Buffer.BlockCopy(version, 0, finalArray, 0, version.Length);
                Buffer.BlockCopy(salt, 0, finalArray, version.Length, salt.Length);
                Buffer.BlockCopy(iterations, 0, finalArray, version.Length + salt.Length, iterations.Length);
                Buffer.BlockCopy(encryptedBytes, 0, finalArray, version.Length + salt.Length + iterations.Length, encryptedBytes.Length);

                return finalArray;
            }
        }

        /// <summary>
        /// Encrypts binary data with a byte[] key.
        /// </summary>
        /// <param name="data">Data to be encrypted</param>
        /// <param name="key">Byte array key to be used to encrypt the data</param>
        /// <returns>Encrypted data</returns>
        public static byte[] AdvancedEncrypt(byte[] data, byte[] key)
        {
            if (data == null)
            {
                return null;
            }

            var encryptedBytes = EncryptionUtils.AesWithIVEncrypt(data, key);

            var version = BitConverter.GetBytes(2);
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(version);
            }

            var finalArray = new byte[version.Length + encryptedBytes.Length];

            Buffer.BlockCopy(version, 0, finalArray, 0, version.Length);
            Buffer.BlockCopy(encryptedBytes, 0, finalArray, version.Length, encryptedBytes.Length);

            return finalArray;
        }

        /// <summary>
        /// Decrypt Unicode string with a given password.
        /// </summary>
        /// <param name="cipherText">String to be decrypted</param>
        /// <param name="password">String used to decrypt the data</param>
        /// <returns>Decrypted data</returns>
        public static string AdvancedDecrypt(string cipherText, string password)
        {
            if (string.IsNullOrEmpty(cipherText))
            {
                return string.Empty;
            }

            var b = AdvancedDecrypt(StringUtils.HexStringToByteArray(cipherText), password);

            if (b != null)
            {
                return Encoding.Unicode.GetString(b);
            }

            return null;
        }

        /// <summary>
        /// Decrypt Unicode string with a given key
        /// </summary>
        /// <param name="cipherText">String to be decrypted</param>
        /// <param name="key">SecureKey used to decrypt the data</param>
        /// <returns>Decrypted data</returns>
        public static string AdvancedDecrypt(string cipherText, byte[] key)
        {
            if (string.IsNullOrEmpty(cipherText))
            {
                return string.Empty;
            }

            var b = DecryptData(StringUtils.HexStringToByteArray(cipherText), null, key);

            if (b != null)
            {
                return Encoding.Unicode.GetString(b);
            }

            return null;
        }

        /// <summary>
        /// Decrypt binary data with a given key
        /// </summary>
        /// <param name="data">Data to be decrypted</param>
        /// <param name="key">Key to be used to decrypt the data</param>
        /// <returns>Decrypted data</returns>
        public static byte[] AdvancedDecrypt(byte[] data, byte[] key)
        {
            return DecryptData(data, null, key);
        }

        /// <summary>
        /// Decrypt binary data with a given password
        /// </summary>
        /// <param name="data">Data to be decrypted</param>
        /// <param name="password">Password to be used to decrypt the data</param>
        /// <returns>Decrypted data</returns>
        public static byte[] AdvancedDecrypt(byte[] data, string password)
        {
            return DecryptData(data, password, null);
        }

        // Version 1: PBKDF2 | IV + Data | AES256
        // Version 2: IV + Data | AES256
        private static byte[] DecryptData(byte[] cipherData, string password, byte[] key)
        {
            if (cipherData == null || cipherData.Length < 4)
            {
                return null;
            }

            byte[] clearTeext = null;

            var intArray = new byte[4];
            Buffer.BlockCopy(cipherData, 0, intArray, 0, 4);

            if (BitConverter.IsLittleEndian)
            {
                intArray = intArray.Reverse().ToArray();
            }

            int version = BitConverter.ToInt32(intArray, 0);
            switch (version)
            {
                case 1:
                    password = password ?? string.Empty;
                    var Salt = new byte[dInitialKeyDefaultSize]; // 32 salt size
                    var iterations = new byte[4];
                    var encryptedData = new byte[cipherData.Length - (intArray.Length + Salt.Length + iterations.Length)];

                    Buffer.BlockCopy(cipherData, intArray.Length, Salt, 0, Salt.Length);
                    Buffer.BlockCopy(cipherData, intArray.Length + Salt.Length, iterations, 0, iterations.Length);
                    Buffer.BlockCopy(cipherData, intArray.Length + Salt.Length + iterations.Length, encryptedData, 0, encryptedData.Length);

                    if (BitConverter.IsLittleEndian)
                    {
                        iterations = iterations.Reverse().ToArray();
                    }

                    var KeyIterationCount = BitConverter.ToInt32(iterations, 0);
                    var aesKey = new Rfc2898DeriveBytes(password, Salt, KeyIterationCount).GetBytes(dInitialKeyDefaultSize); // 32 = key size

                    clearTeext = EncryptionUtils.AesWithIVDecrypt(encryptedData, aesKey);
                    break;
                case 2:
                    var decrBuff = new byte[cipherData.Length - intArray.Length];
                    Buffer.BlockCopy(cipherData, intArray.Length, decrBuff, 0, decrBuff.Length);

                    clearTeext = EncryptionUtils.AesWithIVDecrypt(decrBuff, key);
                    break;

                default:
                    clearTeext = EncryptionUtils.AesWithIVDecrypt(cipherData, key);
                    break;
            }

            return clearTeext;
        }

        /// <summary>
        /// Verify if provided password matches with the reference password (EncryptionInfo)
        /// </summary>
        /// <param name="password">Application password to verify</param>
        /// <returns>True if the password matches, false otherwise</returns>
        public static bool VerifyApplicationPassword(string password)
        {
            try
            {
                var info = Convert.FromBase64String(BusinessManager.OptionService.EncryptionInfo);
                var salt = new byte[dInitialKeyDefaultSize];
                var iteration = new byte[4];
                var encryptedValue = new byte[dInitialKeyDefaultSize * 2];
                var saltKey = new byte[dInitialKeyDefaultSize];
                var saltValue = new byte[dInitialKeyDefaultSize];

                using (var ms = new MemoryStream(info))
                {
                    ms.ReadByte(); // Pass First Byte
                    ms.Read(iteration, 0, iteration.Length);
                    ms.Read(salt, 0, salt.Length);

                    var ev = ms.Read(encryptedValue, 0, encryptedValue.Length);
                    var sk = ms.Read(saltKey, 0, saltKey.Length);
                    var sv = ms.Read(saltValue, 0, saltValue.Length);
                }

                var keyIterations = BitConverter.ToInt32(iteration, 0);

                var hashedPassword = DeriveKey(password, salt, keyIterations);

                var decryptedMasterKey = DecryptTo3(encryptedValue, hashedPassword);

                if (!SlowEquals(saltValue, DeriveKey(decryptedMasterKey, saltKey, (keyIterations / BruteForceLoop))))
                {
                    return false;
                }

                Masterkey = decryptedMasterKey;
                return true;
            }
            catch
            {
                return false;
            }            
        }

        /// <summary>
        /// Generate EncryptionInfo. Has to be called everytime we changed the application password.
        /// </summary>
        /// <param name="password">New application password</param>
        /// <param name="nIterations">Key derivation iteration count</param>
        public static void GenerateEncryptionInfo(string password, int nIterations = BruteIterations)
        {
            OldMasterkey = Masterkey;
            Masterkey = GenerateRandomKey(dInitialKeyDefaultSize);

            byte[] Salt = GenerateRandomKey(dInitialKeyDefaultSize);
            byte[] iteration = BitConverter.GetBytes(nIterations);
            byte[] SaltKey = GenerateRandomKey(dInitialKeyDefaultSize);

            byte[] hashedPassword = DeriveKey(password, Salt, nIterations);
            byte[] encryptedValue = AesWithIVEncrypt(Masterkey, hashedPassword);
            byte[] sValue = DeriveKey(Masterkey, SaltKey, (nIterations / BruteForceLoop));

            using (var ms = new MemoryStream())
            {
                ms.WriteByte(1);
                ms.Write(iteration, 0, iteration.Length);
                ms.Write(Salt, 0, Salt.Length);
                ms.Write(encryptedValue, 0, encryptedValue.Length);

                ms.Write(SaltKey, 0, SaltKey.Length);
                ms.Write(sValue, 0, sValue.Length);

                BusinessManager.OptionService.EncryptionInfo = Convert.ToBase64String(ms.ToArray());
            }
        }

        /// <summary>
        /// Generate random Hash
        /// </summary>
        /// <param name="size">Number of random bytes</param>
        /// <returns>Random bytes</returns>
        public static byte[] GenerateRandomKey(int size)
        {
            byte[] ret = new byte[size];
            rng.GetBytes(ret);
            return ret;
        }

        /// <summary>
        /// Return (base64) an hash value for the specified password. This hash can be used with the VerifyHashedPassword function.
        /// </summary>
        /// <param name="password">Password to hash</param>
        /// <returns>Base64 hash</returns>
        public static string HashPassword(string password)
        {
            if (password == null)
            {
                return null;
            }

            byte[] salt;
            byte[] key;
            using (var pbkdf = new Rfc2898DeriveBytes(password, dSaltSize, SaltKeyIterationDefault))
            {
                // Produce a hash from the password with a 16 byte salt and 1000 iterations
                salt = pbkdf.Salt;
                key = pbkdf.GetBytes(dInitialKeyDefaultSize);
            }

            // Hash : V1 (1 byte) -  Salt (16 bytes)  -  Key  ( 32 bytes)

            // Format:
            //  Format marker   (1 byte)
            //  Salt            (16 bytes)
            //  Key             (32 bytes)
            var hashedBytes = new byte[1 + dSaltSize + dInitialKeyDefaultSize];
            hashedBytes[0] = 0; // format marker
            Buffer.BlockCopy(salt, 0, hashedBytes, 1, dSaltSize);
            Buffer.BlockCopy(key, 0, hashedBytes, 1 + dSaltSize, dInitialKeyDefaultSize);
            return Convert.ToBase64String(hashedBytes);
        }

        /// <summary>
        /// Verify if the supplied hashedPassword is based on the password.
        /// </summary>
        /// <param name="hashedPassword">Hash generated from HashPassword</param>
        /// <param name="password">Password to compare</param>
        /// <returns>True if password match, false otherwise</returns>
        public static bool VerifyHashedPassword(string hashedPassword, string password)
        {
            if (hashedPassword == null)
            {
                return false;
            }

            if (password == null)
            {
                return false;
            }

            byte[] hashedPasswordByteArray = Convert.FromBase64String(hashedPassword);

            // Wrong length or version header.
            if (hashedPasswordByteArray.Length != 1 + dSaltSize + dInitialKeyDefaultSize ||
                hashedPasswordByteArray[0] != 0x00)
            {
                return false;
            }

            var salt = new byte[dSaltSize];
            Buffer.BlockCopy(hashedPasswordByteArray, 1, salt, 0, dSaltSize);
            var key = new byte[dInitialKeyDefaultSize];
            Buffer.BlockCopy(hashedPasswordByteArray, 1 + dSaltSize, key, 0, dInitialKeyDefaultSize);

            byte[] newKey;
            using (var pbkdf = new Rfc2898DeriveBytes(password, salt, SaltKeyIterationDefault))
            {
                newKey = pbkdf.GetBytes(dInitialKeyDefaultSize);
            }

            return SlowEquals(key, newKey);
        }

        /// <summary>
        /// Locally encrypt data using password as key.
        /// </summary>
        /// <param name="data">string to be encrypted</param>
        /// <param name="password">string to be used as key for encryption</param>
        /// <returns>Encrypted data</returns>
        public static string LocalEncryptWithPassword(string data, string password)
        {
            return Convert.ToBase64String(EncryptTo3Pbkdf2Hmac(Encoding.UTF8.GetBytes(data), password));
        }

        /// <summary>
        /// Locally decrypt data using password as key.
        /// </summary>
        /// <param name="data">data to be decrypted</param>
        /// <param name="password">string to be used as key for decryption</param>
        /// <returns>Decrypted data</returns>
        public static string LocalDecryptWithPassword(string data, string password)
        {
            byte[] clearData = ApplicationLocalDecrypt(Convert.FromBase64String(data), password);
            if (clearData == null)
            {
                return null;
            }
            return Encoding.UTF8.GetString(clearData);
        }


        /// <summary>
        /// Fast encrypt data. RIJNDAEL256_CBC_MODE using PKCS7.
        /// </summary>
        /// <param name="data">data to be encrypted</param>
        /// <param name="key">key to be used for encryption</param>
        /// <returns>encrypted data</returns>
        public static byte[] FastEncrypt(byte[] data, byte[] key)
        {
            using (var rm = new RijndaelManaged())
            {
                rm.Mode = CipherMode.CBC;
                rm.KeySize = 256;

                rm.GenerateIV();

                using (var encryptor = rm.CreateEncryptor(key, rm.IV))
                {
                    using (var tempMs = new MemoryStream())
                    {
                        var cryptoStream = new CryptoStream(tempMs, encryptor, CryptoStreamMode.Write);

                        tempMs.WriteByte(1); // Version 1
                        tempMs.Write(rm.IV, 0, rm.IV.Length);
                        cryptoStream.Write(data, 0, data.Length);
                        cryptoStream.FlushFinalBlock();

                        return tempMs.ToArray();
                    }
                }
            }
        }

        /// <summary>
        /// Fast encrypt data. RIJNDAEL256_CBC_MODE using PKCS7.
        /// </summary>
        /// <param name="data">data to be encrypted, represented as a string</param>
        /// <param name="key">key to be used for encryption</param>
        /// <returns>The encrypted data</returns>
        public static byte[] FastEncrypt(string data, byte[] key)
        {
            return FastEncrypt(Encoding.UTF8.GetBytes(data), key);
        }

        /// <summary>
        /// Decryption of a byte[] that is encrypted with either RIJNDAEL256_CBC_MODE or passed by PBKDF2 with RIJNDAEL256_CBC_MODE using PKCS7.
        /// </summary>
        /// <param name="data">encrypted data</param>
        /// <param name="key">Advanced encryption password key</param>
        /// <returns>decrypted data</returns>
        public static byte[] FastDecrypt(string data, byte[] key)
        {
            return FastDecrypt(Convert.FromBase64String(data), key);
        }

        /// <summary>
        /// Decryption of a byte[] that is encrypted with either RIJNDAEL256_CBC_MODE or passed by PBKDF2 with RIJNDAEL256_CBC_MODE using PKCS7.
        /// </summary>
        /// <param name="data">encrypted data</param>
        /// <param name="key">Advanced encryption password key</param>
        /// <returns>decrypted data</returns>
        public static byte[] FastDecrypt(byte[] data, byte[] key)
        {
            byte version = data[0];
            return DecryptorFast(data, key);
        }

        /// <summary>
        /// Encrypts data with the application master key (or the given key), prefixed with version 3.
        /// </summary>
        /// <param name="data">data to be encrypted</param>
        /// <param name="key">key to be used for encryption, the master key when null</param>
        /// <returns>the encrypted data</returns>
        public static byte[] ApplicationPasswordEncrypt(byte[] data, byte[] key = null)
        {
            if (key == null)
            {
                key = Masterkey;
            }

            using (var mem = new MemoryStream())
            { 
                var encrytedData = AesWithIVEncrypt(data, key);

                mem.WriteByte(3); //BundleEncryptVersion.VERSION_3
                mem.Write(encrytedData, 0, encrytedData.Length);

                return mem.ToArray();
            }
        }

        /// <summary>
        /// Encrypts data with the application master key. To receive the correct masterkey use VerifyApplicationPassword.
        /// </summary>
        /// <param name="data">data to be encrypted, represented as a string</param>
        /// <param name="key">key to be used for encryption, represented as a byte array</param>
        /// <returns>the encrypted data</returns>
        public static byte[] ApplicationPasswordEncrypt(string data, byte[] key = null)
        {
            return ApplicationPasswordEncrypt(Encoding.UTF8.GetBytes(data), key);
        }

        /// <summary>
        ///  Decrypts base64 encrypted data with the application master key.
        /// </summary>
        /// <param name="data">encrypted data</param>
        /// <param name="key">key to be used for decryption, the master key when null</param>
        /// <returns>the decrypted data</returns>
        public static byte[] ApplicationPasswordDecrypt(string data, byte[] key = null)
        {
            return ApplicationPasswordDecrypt(Convert.FromBase64String(data), key);
        }

        /// <summary>
        /// Decrypts encrypted data with the application master key.
        /// </summary>
        /// <param name="data">data to be decrypted</param>
        /// <param name="key">Advanced encryption password key</param>
        /// <returns>the decrypted data</returns>
        public static byte[] ApplicationPasswordDecrypt(byte[] data, byte[] key = null)
        {
            byte version = data[0];
            if (version == 3)
            {
                return DecryptVersion3(data, key);
            }
            else
            {
                return ApplicationLocalDecrypt(data, StringUtils.FromSecureString(BusinessManager.OptionService.ApplicationPassword));
            }
        }

        /// <summary>
        /// Derive key with the specified value
        /// </summary>
        /// <param name="initialKey">Value to derive</param>
        /// <param name="salt">Salt</param>
        /// <param name="iteration">Iteration count</param>
        /// <returns>Derived 32 bytes key</returns>
        public static byte[] DeriveKey(string initialKey, byte[] salt, int iteration = DefaultDeriveKeyIterationCount)
        {
            return DeriveKey(Encoding.UTF8.GetBytes(initialKey), salt, iteration);
        }

        /// <summary>
        /// Derive key with the specified value
        /// </summary>
        /// <param name="initialKey">Value to derive</param>
        /// <param name="salt">Salt</param>
        /// <param name="iteration">Iteration count</param>
        /// <returns>Derived 32 bytes key</returns>
        public static byte[] DeriveKey(byte[] initialKey, byte[] salt, int iteration = DefaultDeriveKeyIterationCount)
        {
            using (var PKCS5 = new Rfc2898DeriveBytes(initialKey, salt, iteration))
            {
                return PKCS5.GetBytes(dInitialKeyDefaultSize);
            }
        }

        /// <summary>
        /// Derive a key from the password with repeated SHA512 hashing, without salt.
        /// </summary>
        /// <param name="password">Password to derive</param>
        /// <returns>Derived key</returns>
        public static byte[] DerivePasswordWithoutSalt(string password)
        {
            using (var sha = SHA512.Create())
            {
                var hash = sha.ComputeHash(Encoding.UTF8.GetBytes(password));
                for (int i = 0; i < BruteIterationsInfo; i++)
                {
                    hash = sha.ComputeHash(hash);
                }

                return hash;
            }
        }

        private static byte[] ApplicationLocalDecrypt(byte[] data, string password)
        {
            byte version = data[0];
            switch (version)
            {
                case 1:
                    return DecryptAdvancedV1(data, password);
                case 2:
                    return DecryptAdvancedV2(data, password);
                default:
                    return DecryptAdvancedV1(data, password);
            }
        }

        private static byte[] DecryptAdvancedV1(byte[] data, string password)
        {
            var salt = new byte[dInitialKeyDefaultSize];
            var iv = new byte[dInitialKeyDefaultSize];
            var HMAC = new byte[64];
            var salt2 = new byte[dInitialKeyDefaultSize];
            var hmac2 = new byte[dInitialKeyDefaultSize];

            var ptr = 0;
            Buffer.BlockCopy(data, ptr, salt, 0, salt.Length);
            ptr += salt.Length;

            Buffer.BlockCopy(data, ptr, iv, 0, iv.Length);
            ptr += iv.Length;

            Buffer.BlockCopy(data, ptr, HMAC, 0, HMAC.Length);
            ptr += HMAC.Length;

            Buffer.BlockCopy(data, ptr, salt2, 0, salt2.Length);
            ptr += salt2.Length;

            Buffer.BlockCopy(data, ptr, hmac2, 0, hmac2.Length);
            ptr += hmac2.Length;

            var remainingSize = data.Length - ptr;
            var cryptedDatasource = new byte[remainingSize];

            Buffer.BlockCopy(data, ptr, cryptedDatasource, 0, remainingSize);

            byte[] cryptedKey = null;
            for (int i = 0; i < BruteForceLoop; i++) // BruteForceLoop 5
            {                
                var concatenatedString = i + password;
                var key = new Rfc2898DeriveBytes(concatenatedString, iv, BruteIterationsInfo).GetBytes(dInitialKeyDefaultSize); // BruteIterationsInfo 13242

                byte[] HMACresults;
                try
                {
                    HMACresults = DecryptTo3(HMAC, key);
                }
                catch (Exception)
                {
                    continue;
                }

                var HMAC2Key = new Rfc2898DeriveBytes(HMACresults, hmac2, fApplicationPasswordKeyDeriveLoopIterationInfo); // fApplicationPasswordKeyDeriveLoopIterationInfo 1132
                var HMAC2ToCompare = HMAC2Key.GetBytes(dInitialKeyDefaultSize);

                var hmacKeysMatch = SlowEquals(HMAC2ToCompare, (salt2));

                if (hmacKeysMatch)
                {
                    cryptedKey = HMACresults;
                    break;
                }
            }

            if (cryptedKey == null)
            {
                return null; // No password match
            }

            return DecryptTo3(cryptedDatasource, cryptedKey);
        }

        private static byte[] DecryptAdvancedV2(byte[] data, string password)
        {
            var salt = new byte[dInitialKeyDefaultSize];
            var iv = new byte[dInitialKeyDefaultSize];
            var HMAC = new byte[64];
            var salt2 = new byte[dInitialKeyDefaultSize];
            var hmac2 = new byte[dInitialKeyDefaultSize];

            var ptr = 0;
            Buffer.BlockCopy(data, ptr, salt, 0, salt.Length);
            ptr += salt.Length;

            Buffer.BlockCopy(data, ptr, iv, 0, iv.Length);
            ptr += iv.Length;

            Buffer.BlockCopy(data, ptr, HMAC, 0, HMAC.Length);
            ptr += HMAC.Length;

            Buffer.BlockCopy(data, ptr, salt2, 0, salt2.Length);
            ptr += salt2.Length;

            Buffer.BlockCopy(data, ptr, hmac2, 0, hmac2.Length);
            ptr += hmac2.Length;

            var remainingSize = data.Length - ptr;
            var cryptedDatasource = new byte[remainingSize];

            Buffer.BlockCopy(data, ptr, cryptedDatasource, 0, remainingSize);

            var concatenatedString = password;

            byte[] cryptedKey = null;
            byte[] testkey;
            // BruteIterations 1021 - fApplicationPasswordKeyDeriveLoopIteration 131
            using (var pbkdf = new Rfc2898DeriveBytes(concatenatedString, iv, BruteIterations))
            {
                testkey = pbkdf.GetBytes(dInitialKeyDefaultSize);

                try
                {
                    var HMACresults = DecryptTo3(HMAC, testkey);
                    var HMAC2Key = new Rfc2898DeriveBytes(HMACresults, hmac2, fApplicationPasswordKeyDeriveLoopIteration);
                    var HMAC2ToCompare = HMAC2Key.GetBytes(dInitialKeyDefaultSize);

                    var hmacKeysMatch = SlowEquals(HMAC2ToCompare, (salt2));

                    if (hmacKeysMatch)
                    {
                        cryptedKey = HMACresults;
                    }
                }
                catch (Exception)
                {
                    return null;
                }

                if (cryptedKey == null)
                {
                    return null; // No password match
                }

                return DecryptTo3(cryptedDatasource, cryptedKey);
            }
        }

        /// <summary>
        /// Decryption of a byte[] that is encrypted with either RIJNDAEL256_CBC_MODE or passed by PBKDF2 with RIJNDAEL256_CBC_MODE using PKCS7.
        /// </summary>
        /// <param name="data">Encrypted data</param>
        /// <param name="key">Advanced encryption password key</param>
        /// <returns>Decrypted data</returns>
        static byte[] DecryptorFast(byte[] data, byte[] key)
        {
            using (var rm = new RijndaelManaged())
            {
                rm.Mode = CipherMode.CBC;
                rm.KeySize = 256;

                using (var ms = new MemoryStream(data))
                {
                    using (var tempOutputStream = new MemoryStream())
                    {
                        var iv = new byte[dSaltSize];
                        // skip version byte
                        var b = ms.ReadByte();
                        ms.Read(iv, 0, iv.Length);

                        var decryptor = rm.CreateDecryptor(key, iv);
                        using (var cryptoStream = new CryptoStream(tempOutputStream, decryptor, CryptoStreamMode.Write))
                        {
                            ms.CopyTo(cryptoStream);
                            cryptoStream.FlushFinalBlock();

                            return tempOutputStream.ToArray();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Decryption of version 3 data (version byte followed by IV and data) with the given key or the master key.
        /// </summary>
        /// <param name="data">Encrypted data, starting with the version byte</param>
        /// <param name="key">Key to be used for decryption, the master key when null</param>
        /// <returns>Decrypted data</returns>
        static byte[] DecryptVersion3(byte[] data, byte[] key = null)
        {
            if (key == null)
            {
                key = Masterkey;
            }

            var encryptedData = new byte[data.Length - 1];
            Buffer.BlockCopy(data, 1, encryptedData, 0, encryptedData.Length);

            return DecryptTo3(encryptedData, key);
        }

        /// <summary>
        /// Decryption of a byte[] (IV + data) encrypted with AES256_CBC_MODE using PKCS7.
        /// </summary>
        /// <param name="data">IV followed by the encrypted data</param>
        /// <param name="key">Key to be used for decryption</param>
        /// <returns>Decrypted data</returns>
        static byte[] DecryptTo3(byte[] data, byte[] key)
        {
            using (var aesAlg = Aes.Create())
            {
                if (aesAlg == null)
                {
#pragma warning disable 0618
                    BusinessManager.LogService.LogDebug("Error while decrypting data : Impossible to retrieve AES Algorithm", DebugLevel.Error);
                    return null;
                }

                aesAlg.Mode = CipherMode.CBC;
                aesAlg.KeySize = 256;

                var ret = new byte[data.Length - aesAlg.IV.Length];
                var iv = new byte[aesAlg.IV.Length];

                Buffer.BlockCopy(data, 0, iv, 0, iv.Length);
                Buffer.BlockCopy(data, iv.Length, ret, 0, ret.Length);

                using (var decryptor = aesAlg.CreateDecryptor(key, iv))
                {
                    using (var msDecrypt = new MemoryStream(ret))
                    {
                        using (var csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                        {
                            var tempBuffer = new byte[data.Length - iv.Length];
                            var read = csDecrypt.Read(tempBuffer, 0, tempBuffer.Length);

                            var finalBuffer = new byte[read];
                            Buffer.BlockCopy(tempBuffer, 0, finalBuffer, 0, read);

                            return finalBuffer;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Encryption of a byte[] using RIJNDAEL256_CBC_MODE using PKCS7.
        /// </summary>
        /// <param name="data">Data to be encrypted</param>
        /// <param name="key">Key to be used for encryption</param>
        /// <returns>IV followed by the encrypted data</returns>
        static byte[] AesWithIVEncrypt(byte[] data, byte[] key)
        {
            using (var rm = new RijndaelManaged())
            {
                rm.Mode = CipherMode.CBC;
                rm.KeySize = 256;

                rm.GenerateIV();

                using (var encryptor = rm.CreateEncryptor(key, rm.IV))
                {
                    using (var tempMs = new MemoryStream())
                    {
                        var cryptoStream = new CryptoStream(tempMs, encryptor, CryptoStreamMode.Write);

                        tempMs.Write(rm.IV, 0, rm.IV.Length);
                        cryptoStream.Write(data, 0, data.Length);
                        cryptoStream.FlushFinalBlock();

                        return tempMs.ToArray();
                    }
                }                
            }
        }

        static byte[] EncryptTo3Pbkdf2Hmac(byte[] data, string password)
        {
            var salt = GenerateRandomKey(dInitialKeyDefaultSize);
            var iv = GenerateRandomKey(dInitialKeyDefaultSize);

            byte[] cryptedDatasourceKey;
            using (var pbkdf = new Rfc2898DeriveBytes(password, salt, BruteIterations))
            {
                cryptedDatasourceKey = pbkdf.GetBytes(dInitialKeyDefaultSize);
            }

            var salt2 = GenerateRandomKey(dInitialKeyDefaultSize);
            var datasourceVerificationEncrypted = AesWithIVEncrypt(salt2, cryptedDatasourceKey);
            var cryptedDatasource = AesWithIVEncrypt(data, salt2);

            byte[] hmac2Key;
            using (var pbkdf = new Rfc2898DeriveBytes(salt2, iv, fApplicationPasswordKeyDeriveLoopIteration))
            {
                hmac2Key = pbkdf.GetBytes(dInitialKeyDefaultSize);
            }


            var version = new byte[dInitialKeyDefaultSize];
            version[0] = 0x2;

            var finalByteArray = new byte[version.Length + salt.Length + hmac2Key.Length + datasourceVerificationEncrypted.Length + iv.Length + cryptedDatasource.Length];
            var dataIndex = 0;
            Buffer.BlockCopy(version, 0, finalByteArray, dataIndex, version.Length);
            dataIndex += version.Length;
            Buffer.BlockCopy(salt, 0, finalByteArray, dataIndex, salt.Length);
            dataIndex += salt.Length;
            Buffer.BlockCopy(datasourceVerificationEncrypted, 0, finalByteArray, dataIndex, datasourceVerificationEncrypted.Length);
            dataIndex += datasourceVerificationEncrypted.Length;
            Buffer.BlockCopy(hmac2Key, 0, finalByteArray, dataIndex, hmac2Key.Length);
            dataIndex += hmac2Key.Length;
            Buffer.BlockCopy(iv, 0, finalByteArray, dataIndex, iv.Length);
            dataIndex += iv.Length;
            Buffer.BlockCopy(cryptedDatasource, 0, finalByteArray, dataIndex, cryptedDatasource.Length);

            return finalByteArray;
        }

        [MethodImpl(MethodImplOptions.NoOptimization)]
        private static bool SlowEquals(byte[] a, byte[] b)
        {
            if (a == b)
            {
                return true;
            }

            if (a == null || b == null || a.Length != b.Length)
            {
                return false;
            }

            bool result = true;
            for (int i = 0; i < a.Length; i++)
            {
                result &= (a[i] == b[i]);
            }
            return result;
        }
    }
}
