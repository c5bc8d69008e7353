/*
 * Provides helpers for encrypting bytes, strings and streams, for hashing text, and for generating
 * salts and keys. The Encrypt/Decrypt family uses TripleDES in ECB mode with the MD5 of the key
 * string as the key. It caches one transform per key string in Encryptors/Decryptors and uses them
 * under CipherLock; Decrypt evicts and rebuilds a cached transform when it fails. The WithSalt
 * pair derives a 256-bit Rijndael key from a passphrase and a salt string. The Gibberish pair
 * derives key and IV from the password and an 8-byte salt carried in its output, and the Aes
 * WithIV pair puts a random IV in front of the ciphertext.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.IO;
using Daldevel.Utils;


namespace Daldevel.Utils
{
	public static class EncryptionUtils
	{
		/// <summary>
		/// Sixteen bytes serves three roles: the length of GenerateSalt's random salt, the IV
		/// length in the Aes WithIV methods and in GetIterationsForKeyDerivation, and the header
		/// length (marker plus salt) in the Gibberish format.
		/// </summary>
		const int c_SaltSizeBytes = 16;

        #region Attached internal vactors

        /// <summary>
        /// [ThreadStatic] gives each thread its own lazily created instance, so ComputeHash calls
        /// on different threads never share hash state; only the property getter creates it, so
        /// code must read the property rather than the field.
        /// </summary>
        [ThreadStatic]
        private static MD5 _md5 = null;

        private static MD5 md5
        {
            get
            {
                if (_md5 == null)
                    _md5 = MD5.Create();
                return _md5;
            }
        }
        [ThreadStatic]
        private static MD5CryptoServiceProvider _md5CryptoServiceProvider = null;
        private static MD5CryptoServiceProvider md5CryptoServiceProvider
        {
            get
            {
                if (_md5CryptoServiceProvider == null)
                    _md5CryptoServiceProvider = new MD5CryptoServiceProvider();
                return _md5CryptoServiceProvider;
            }
        }

        /// <summary>
        /// Unlike the hash instances, this generator is created once at type initialization and
        /// shared by all threads; GenerateSalt and GenerateSaltBytes draw from it.
        /// </summary>
        private static RNGCryptoServiceProvider _rng = new RNGCryptoServiceProvider();
        private static RNGCryptoServiceProvider rng
        {
            get
            {
                if (_rng == null)
                    _rng = new RNGCryptoServiceProvider();
                return _rng;
            }
        }

        [ThreadStatic]
        private static SHA1CryptoServiceProvider sha1 = null;

        private static SHA1CryptoServiceProvider sha1CryptoServiceProvider
        {
            get
            {
                if (sha1 == null)
                    sha1 = new SHA1CryptoServiceProvider();
                return sha1;
            }
        }

        [ThreadStatic]
        private static SHA512CryptoServiceProvider sha512 = null;

        private static SHA512CryptoServiceProvider sha512CryptoServiceProvider
        {
            get
            {
                if (sha512 == null)
                    sha512 = new SHA512CryptoServiceProvider();
                return sha512;
            }
        }
        #endregion
		#region Static objects

        // These objects are hashed by the key.
        // The key and Hash will be correlated.

		private static readonly object CipherLock = new object();

		/// <summary>
		/// Entries stay cached until the Reset or Clear methods remove them; Decrypt relies on
		/// ResetDecryptor to force a fresh transform after a failure.
		/// </summary>
		private static readonly Dictionary<string, ICryptoTransform> Encryptors = new Dictionary<string, ICryptoTransform>();
		private static readonly Dictionary<string, ICryptoTransform> Decryptors = new Dictionary<string, ICryptoTransform>();

		#endregion

        #region 

        /// <summary>
        /// Marker written as the first 8 bytes of every GibberishAesEncrypt result;
        /// GibberishAesDecrypt compares against it to decide whether the next 8 bytes are a salt.
        /// </summary>
        static byte[] PRIVATE_SALT = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
		
		/// <summary>
		/// Transforms the whole array in one TransformFinalBlock call, so the output is padded to
		/// the 8-byte TripleDES block; for example, 10 bytes in give 16 bytes out.
		/// </summary>
		public static byte[] EncryptInternal(byte[] bytes, string key)
		{
			if (ArrayUtils.IsNullOrEmpty(bytes))
				return null;
			
			// Here CipherLock is taken first and GetEncryptorTransform then takes the Encryptors
			// lock inside it.
			lock (CipherLock)
				return GetEncryptorTransform(key).TransformFinalBlock(bytes, 0, bytes.Length);
		}

		#endregion

		/// <summary>
		/// Null or empty data is returned as given rather than as null, unlike EncryptInternal.
		/// </summary>
		public static byte[] Decrypt(byte[] data, string key)
		{
			if (ArrayUtils.IsNullOrEmpty(data))
				return data;

			lock (CipherLock)
			{
				// Each failure evicts the cached decryptor so the next pass builds a new one; the
				// third failure (counter 3 > 2) returns null, so at most three TransformFinalBlock
				// calls are made.
				int attempCounter = 0;
				while (true)
				{
					try
					{
						return GetDecryptorTransform(key).TransformFinalBlock(data, 0, data.Length);
					}
					catch
					{
						// if deserialize fail, it's not normal.
						// we are note thread save : maybe another request corrupt the transform, let's get another one and retry
						// throwing seem to corrupt the transform, let's reset and retry
						attempCounter++;
						ResetDecryptor(key);
						if (attempCounter > 2)
							return null;
					}
				}
			}
		}

        /// <summary>
        /// Buffers data through the stream overload into a new array; MemoryStream throws
        /// ArgumentNullException for null data, and the bool result goes unused because both
        /// streams here are non-null.
        /// </summary>
        public static byte[] DecryptWithSalt(byte[] data, string passPhrase, string saltValue, string initVector)
        {
            using (MemoryStream ms = new MemoryStream(data))
            {
                using (MemoryStream mso = new MemoryStream())
                {
                    bool success = DecryptWithSalt(ms, mso, passPhrase, saltValue, initVector);
                    return mso.ToArray();
                }
            }
        } 
        
		/// <summary>
		/// The ASCII bytes of initVector become the IV, so it must encode to the block length (16
		/// characters for the default 128-bit block) or CreateDecryptor throws; the key is the
		/// 32-byte value from GetMD5DerivedKey.
		/// </summary>
		public static bool DecryptWithSalt(Stream source, Stream destination, string passPhrase, string saltValue, string initVector)
        {
            if (destination == null || source == null)
                return false;
			
			byte[] initVectorBytes = Encoding.ASCII.GetBytes(initVector);
            byte[] derivedKey = GetMD5DerivedKey(saltValue, passPhrase);
			
			using (RijndaelManaged symmetricKey = new RijndaelManaged())
			{
				symmetricKey.Mode = CipherMode.CBC;

				using (ICryptoTransform decryptor = symmetricKey.CreateDecryptor(derivedKey, initVectorBytes))
				{
					using (CryptoStream cs = new CryptoStream(source, decryptor, CryptoStreamMode.Read))
					{
                        StreamUtils.Copy(cs, destination);
                        // Rewinding lets the caller read the plaintext from the start, so
                        // destination must be seekable.
                        destination.Position = 0;

                        return true;
                    }
				}
			}
        }

        /// <summary>
        /// Derives the key and IV the same way DecryptWithSalt does, so the two round-trip when
        /// given the same passPhrase, saltValue and initVector.
        /// </summary>
        public static bool EncryptWithSalt(Stream source, Stream destination, string passPhrase, string saltValue, string initVector)
        {
            if (destination == null || source == null)
                return false;

            byte[] initVectorBytes = Encoding.ASCII.GetBytes(initVector);
            byte[] derivedKey = GetMD5DerivedKey(saltValue, passPhrase);

            using (RijndaelManaged symmetricKey = new RijndaelManaged())
            {
                symmetricKey.Mode = CipherMode.CBC;

                using (ICryptoTransform encryptor = symmetricKey.CreateEncryptor(derivedKey, initVectorBytes))
                {
                    // Ciphertext is staged here because disposing the CryptoStream also closes the
                    // stream it writes to, so the copy to destination happens inside the using
                    // block; destination is left positioned after the written data, not rewound.
                    MemoryStream encrypted = new MemoryStream();
                    using (CryptoStream cs = new CryptoStream(encrypted, encryptor, CryptoStreamMode.Write))
                    {
                        StreamUtils.Copy(source, cs);
                        // FlushFinalBlock writes the padded last block; without it the final block
                        // would never reach encrypted.
                        cs.FlushFinalBlock();
                        encrypted.Position = 0;
                        StreamUtils.Copy(encrypted, destination);

                        return true;
                    }
                }
            }
        }

		#region String

		/// <summary>
		/// Returns null both for empty input and when encryption yields nothing; otherwise it
		/// Base64-encodes the cipher bytes, which Decrypt(string, string) reverses.
		/// </summary>
		public static string Encrypt(byte[] bytes, string key)
		{
			if (ArrayUtils.IsNullOrEmpty(bytes))
				return null;

			byte[] bytesEncrypted = EncryptInternal(bytes, key);
			if (ArrayUtils.IsNullOrEmpty(bytesEncrypted))
				return null;

			return Convert.ToBase64String(bytesEncrypted);
		}

		/// <summary>
		/// Null or empty strings pass through unchanged (an empty string stays empty); text is
		/// UTF-8 encoded before encryption.
		/// </summary>
		public static string Encrypt(string str, string key)
		{
			if (string.IsNullOrEmpty(str))
				return str;
			
			return Encrypt(Encoding.UTF8.GetBytes(str), key);
		}

		/// <summary>
		/// Any failure, including invalid Base64 or a failed decryption, yields null.
		/// </summary>
		public static string Decrypt(string encryptedString, string key)
		{
			if (string.IsNullOrEmpty(encryptedString))
				return encryptedString;

			try
			{
				byte[] dataBytes = Convert.FromBase64String(encryptedString);
				dataBytes = Decrypt(dataBytes, key);

                if (ArrayUtils.IsNullOrEmpty(dataBytes))
                    return null;

                return Encoding.UTF8.GetString(dataBytes); 
			}
			catch
			{
				return null;
			}

		}

		#endregion

		#region Stream

		/// <summary>
		/// Reads the whole stream into memory first; both an empty stream and a null stream give
		/// null.
		/// </summary>
		public static Stream Encrypt(Stream stream, string key)
		{
			if (stream == null)
				return null;

			byte[] inputBytes = StreamUtils.ToArray(stream);

			var encBytes = EncryptInternal(inputBytes, key);

            if (ArrayUtils.IsNullOrEmpty(encBytes))
                return null;

            return new MemoryStream(encBytes);
		}

		#endregion

		/*---------------------------------------------------------*/

		#region Encryptor & Decryptor Management
		
		#region Encryptor

		public static void ClearEncryptorCache()
		{
			lock (Encryptors)
			{
				Encryptors.Clear();
			}
		}
		
		/// <summary>
		/// The ASCII bytes of the key string are hashed with MD5, giving a 16-byte TripleDES key;
		/// the transform is built once per key string and reused, and a null key throws from the
		/// dictionary lookup.
		/// </summary>
		public static ICryptoTransform GetEncryptorTransform(string key)
		{
			ICryptoTransform transformer;

			lock (Encryptors)
			{
				if (!Encryptors.TryGetValue(key, out transformer))
				{
                    var triDes = new TripleDESCryptoServiceProvider();
                    triDes.Key = md5CryptoServiceProvider.ComputeHash(Encoding.ASCII.GetBytes(key));
                    triDes.Mode = CipherMode.ECB;

                    transformer = triDes.CreateEncryptor();

					Encryptors.Add(key, transformer);
				}
                return transformer;
			}

		}

		/// <summary>
		/// Removing the entry makes the next GetEncryptorTransform call for this key build a new
		/// transform; null keys are skipped because Dictionary.Remove would throw.
		/// </summary>
		public static void ResetEncryptor(String key)
		{
			if (key == null)
				return;

			lock (Encryptors)
			{
				var removed = Encryptors.Remove(key);
			}
		}

		#endregion

		#region Decryptor

		public static void ClearDecryptorCache()
		{
			lock (Decryptors)
			{
				Decryptors.Clear();
			}
		}
		
		/// <summary>
		/// Builds the decryptor from the same MD5-derived key and ECB mode as
		/// GetEncryptorTransform, so output of EncryptInternal decrypts with the same key string.
		/// </summary>
		public static ICryptoTransform GetDecryptorTransform(String key)
		{
			ICryptoTransform transformer;

			lock (Decryptors)
			{
				if (!Decryptors.TryGetValue(key, out transformer))
				{
                    var triDes = new TripleDESCryptoServiceProvider();
                    var hash = md5CryptoServiceProvider.ComputeHash(Encoding.ASCII.GetBytes(key));

					triDes.Key = hash;
					triDes.Mode = CipherMode.ECB;
                    transformer = triDes.CreateDecryptor();
					Decryptors.Add(key, transformer);
				}
            }

            return transformer;
		}

		/// <summary>
		/// Decrypt calls this after each failed attempt so that its retry uses a newly built
		/// transform.
		/// </summary>
		public static void ResetDecryptor(String key)
		{
			if (key == null)
				return;

			lock (Decryptors)
			{
				var removed = Decryptors.Remove(key);
			}
		}

		#endregion
		
		#endregion

        /// <summary>
        /// Returns a key size in bits, not an iteration count. It hashes message = ms + data three
        /// times: h1 = MD5(message), h2 = MD5(h1 + message) and h3 = MD5(h2 + message), giving 48
        /// bytes. The first 32 bytes become the key (256 / 8), the next 16 become the IV, and the
        /// method returns 256.
        /// </summary>
        private static int GetIterationsForKeyDerivation(byte[] ms, byte[] data, out byte[] iv, out byte[] key)
        {
            int messageLength = ms.Length + data.Length;
			
            byte[] message = new byte[messageLength];
            System.Buffer.BlockCopy(ms, 0, message, 0, ms.Length);
            System.Buffer.BlockCopy(data, 0, message, ms.Length, data.Length);

            byte[] hashOne = md5.ComputeHash(message);
			
            // messageLength becomes 16 + the message length, which is the size of both chained
            // buffers because each MD5 output is 16 bytes.
            messageLength = hashOne.Length + messageLength;
            byte[] messageHasOne = new byte[messageLength];
            System.Buffer.BlockCopy(hashOne, 0, messageHasOne, 0, hashOne.Length);
            System.Buffer.BlockCopy(message, 0, messageHasOne, hashOne.Length, message.Length);

			
            byte[] hashTwo = md5.ComputeHash(messageHasOne);

			
            byte[] messageHasTwo = new byte[messageLength];
            System.Buffer.BlockCopy(hashTwo, 0, messageHasTwo, 0, hashTwo.Length);
            System.Buffer.BlockCopy(message, 0, messageHasTwo, hashTwo.Length, message.Length);

            byte[] hashThree = md5.ComputeHash(messageHasTwo);

            byte[] hashResult = new byte[hashOne.Length + hashTwo.Length + hashThree.Length];
            System.Buffer.BlockCopy(hashOne, 0, hashResult, 0, hashOne.Length);
            System.Buffer.BlockCopy(hashTwo, 0, hashResult, hashOne.Length, hashTwo.Length);
            System.Buffer.BlockCopy(hashThree, 0, hashResult, hashOne.Length + hashTwo.Length, hashThree.Length);

            // hashResult is 48 bytes, exactly the 32-byte key plus the 16-byte IV; a larger
            // GetKeySize would make the IV copy run past hashResult and throw.
            key = new byte[GetKeySize() / 8];
            System.Buffer.BlockCopy(hashResult, 0, key, 0, key.Length);

            iv = new byte[c_SaltSizeBytes];
            System.Buffer.BlockCopy(hashResult, key.Length, iv, 0, iv.Length);

            return key.Length * 8;
        }
		
        /// <summary>
        /// Eight random bytes fill the salt slot that GibberishAesEncrypt writes after the marker
        /// and GibberishAesDecrypt reads back.
        /// </summary>
        private static byte[] GenerateSaltBytes()
        {
            byte[] randomBytes = new byte[8];
            rng.GetBytes(randomBytes);
            return randomBytes;
        }
		/// <summary>
		/// The salt string's ASCII bytes serve as the salt; PasswordDeriveBytes with the
		/// GetHashAlgorithm name and 2 iterations yields GetKeySize() / 8 = 32 bytes.
		/// </summary>
		private static byte[] GetMD5DerivedKey(string saltValue, string passPhrase)
		{
            var encoder = new ASCIIEncoding();
            var asciiPassPhrase = encoder.GetBytes(saltValue);

            return (new PasswordDeriveBytes(passPhrase, asciiPassPhrase, GetHashAlgorithm(), 2)).GetBytes(GetKeySize() / 8);
		}

		/*---------------------------------------------------------*/

		#region Salt

		public static string GenerateSalt()
		{
            // 16 random bytes encode to a 24-character Base64 string ending in "=="; HashPassword
            // decodes this form back to bytes.
            byte[] salt = new byte[c_SaltSizeBytes];
            rng.GetBytes(salt);
            return Convert.ToBase64String(salt);
		}

		#endregion
		
		#region Utils
			
		/// <summary>
		/// Text is encoded as ASCII, so non-ASCII characters are replaced before hashing; the
		/// 16-byte digest becomes 32 lowercase hex characters.
		/// </summary>
		public static string CreateMD5Hash(string text)
		{
			if (String.IsNullOrEmpty(text))
				return null;
			
			byte[] asciiEncodedText = Encoding.ASCII.GetBytes(text);
			byte[] md5Bytes = md5.ComputeHash(asciiEncodedText);
			
			var hash = new StringBuilder();
			foreach (byte b in md5Bytes)
				hash.Append(b.ToString("x2"));

			return hash.ToString();
		}
		

		/// <summary>
		/// Unlike CreateMD5Hash, this encodes the text as UTF-8 and returns the digest as 24 Base64
		/// characters.
		/// </summary>
		public static string CreateBasicMD5Hash(string text)
		{
            if (String.IsNullOrEmpty(text))
                return null;

            return Convert.ToBase64String(md5.ComputeHash(Encoding.UTF8.GetBytes(text)));
		}
		

		/// <summary>
		/// Encoding.Default makes the bytes, and so the hash of non-ASCII text, depend on the
		/// platform's default encoding; the output is 40 lowercase hex characters.
		/// </summary>
		public static string CreateSHA1Hash(String text)
		{
			if (String.IsNullOrEmpty(text))
				return null;

            byte[] asciiEncodedText = Encoding.Default.GetBytes(text);
			byte[] sha1Bytes = sha1CryptoServiceProvider.ComputeHash(asciiEncodedText);
			
			String hash = string.Empty;
			foreach (byte b in sha1Bytes)
				hash += string.Format("{0:x2}", b);

			return hash;
		}

        /// <summary>
        /// Returns an empty string, not null, when either input is empty; the 32-byte MAC encodes
        /// to 44 Base64 characters.
        /// </summary>
        public static string CreateHMACSHA256Hash(string value, string key)
        {
            if (String.IsNullOrEmpty(value) || String.IsNullOrEmpty(key))
                return string.Empty;

            using(var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(key)))
            {
                return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(value)));
            }
        }

        /// <summary>
        /// Hashes UTF-8 bytes with SHA-512, producing 128 lowercase hex characters.
        /// </summary>
        public static string CreateSHAHash(String text)
        {
            if (String.IsNullOrEmpty(text))
                return null;

            byte[] asciiEncodedText = Encoding.UTF8.GetBytes(text);
            byte[] sha512Bytes = sha512CryptoServiceProvider.ComputeHash(asciiEncodedText);

            String hash = string.Empty;
            foreach (byte b in sha512Bytes)
                hash += String.Format("{0:x2}", b);

            return hash;
        }

        /// <summary>
        /// The salt must be Base64, as from GenerateSalt. Its bytes precede the UTF-16LE password
        /// bytes, so a 16-byte salt and "abc" hash 16 + 6 = 22 bytes. An algorithm name that
        /// HashAlgorithm.Create does not recognise gives null.
        /// </summary>
        public static string HashPassword(string password, string salt, string algorithmType)
        {
            if (string.IsNullOrEmpty(password))
                return password;

            var passwordBytes = System.Text.Encoding.Unicode.GetBytes(password);
            var saltBytes = Convert.FromBase64String(salt);

            byte[] hashContent = new byte[saltBytes.Length + passwordBytes.Length];
            System.Buffer.BlockCopy(saltBytes, 0, hashContent, 0, saltBytes.Length);
            System.Buffer.BlockCopy(passwordBytes, 0, hashContent, saltBytes.Length, passwordBytes.Length);

            HashAlgorithm hashAlgorithm = HashAlgorithm.Create(algorithmType);
            if (hashAlgorithm == null)
                return null;

            return Convert.ToBase64String(hashAlgorithm.ComputeHash(hashContent));
        }
		
		#endregion

        /// <summary>
        /// The default AES key size gives a 32-byte key; any exception yields null.
        /// </summary>
        public static byte[] AesGenerateKey()
        {
            try
            {
                using (AesCryptoServiceProvider aesMgr = new AesCryptoServiceProvider())
                {
                    aesMgr.GenerateKey();
                    return aesMgr.Key;
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// The IV is inserted in the beginning of the encrypted data
        /// </summary>
        public static byte[] AesWithIVEncrypt(byte[] data, byte[] aesKey)
        {
            // An empty or null key returns the data unencrypted, which AesWithIVDecrypt mirrors by
            // returning its input unchanged.
            if (ArrayUtils.IsNullOrEmpty(aesKey))
                return data;

            if (data == null)
                return null;

            try
            {
                using (AesCryptoServiceProvider aesMgr = new AesCryptoServiceProvider())
                {
                    aesMgr.Key = aesKey;
                    aesMgr.GenerateIV();

                    using (ICryptoTransform ict = aesMgr.CreateEncryptor())
                    {
                        using (MemoryStream ms = new MemoryStream())
                        {
                            using (CryptoStream cs = new CryptoStream(ms, ict, CryptoStreamMode.Write))
                            {
                                cs.Write(data, 0, data.Length);
                                cs.FlushFinalBlock();
                                byte[] encryptedBytes = ms.ToArray();

                                // The default CBC mode with PKCS7 padding turns 20 bytes of data
                                // into 32 bytes of ciphertext, so with the 16-byte IV the result
                                // is 48 bytes; any exception, such as an invalid key length,
                                // returns null.
                                byte[] encryptedBytesWithIV = new byte[encryptedBytes.Length + aesMgr.IV.Length];

                                /* Copy the IV */
                                Array.Copy(aesMgr.IV, encryptedBytesWithIV, aesMgr.IV.Length);

                                /* Copy the encrypted */
                                Array.Copy(encryptedBytes, 0, encryptedBytesWithIV, aesMgr.IV.Length, encryptedBytes.Length);

                                return encryptedBytesWithIV;
                            }
                        }
                    }
                }
            }
            catch
            {
                return null;
            }
            
        }

        public static byte[] AesWithIVDecrypt(byte[] encryptedData, byte[] aesKey)
        {
            if (ArrayUtils.IsNullOrEmpty(aesKey))
                return encryptedData;

            // Data of 16 bytes or fewer holds no ciphertext beyond the IV prefix and returns null.
            if (encryptedData == null || encryptedData.Length <= c_SaltSizeBytes)
                return null;

            try
            {
                byte[] aesMgrIV = new byte[c_SaltSizeBytes];
                byte[] encryptedBytes = new byte[encryptedData.Length - c_SaltSizeBytes];

                /* Copy the IV */
                Array.Copy(encryptedData, aesMgrIV, aesMgrIV.Length);

                /* Copy the encrypted */
                Array.Copy(encryptedData, aesMgrIV.Length, encryptedBytes, 0, encryptedBytes.Length);

                using (AesCryptoServiceProvider aesMgr = new AesCryptoServiceProvider())
                {
                    aesMgr.Key = aesKey;
                    aesMgr.IV = aesMgrIV;

                    using (ICryptoTransform ict = aesMgr.CreateDecryptor())
                    {
                        using (MemoryStream ms = new MemoryStream())
                        {
                            // Plaintext is written through the CryptoStream into ms; a padding
                            // error from a wrong key or damaged data is caught below and returns
                            // null.
                            using (CryptoStream cs = new CryptoStream(ms, ict, CryptoStreamMode.Write))
                            {
                                cs.Write(encryptedBytes, 0, encryptedBytes.Length);
                                cs.FlushFinalBlock();
                                return ms.ToArray();
                            }
                        }
                    }
                }
            }
            catch 
            {
                return null;
            }
        }

        /// <summary>
        /// Returns false for a null array or a range past either array's end; otherwise it compares
        /// byte by byte and stops at the first mismatch, so a length of 0 gives true.
        /// </summary>
        private static bool ByteArrayCompare(byte[] a1, int a1Offset, byte[] a2, int a2Offset, int length)
        {
            if (a1 == null)
                return false;

            if (a2 == null)
                return false;
            
            if (a1Offset + length > a1.Length)
                return false;
            
            if (a2Offset + length > a2.Length)
                return false;

            bool isCompareOk = true;

            for (var i = 0; i < length && isCompareOk; i++)
                isCompareOk = (a1[a1Offset + i] == a2[a2Offset + i]);

            return isCompareOk;
        }

        /// <summary>
        /// Nothing here catches exceptions, so invalid Base64, a null password or a failed
        /// decryption throw rather than return null.
        /// </summary>
        public static string GibberishAesDecrypt(string cypherText, string password)
        {
            if(string.IsNullOrEmpty(cypherText))
                return null;
            
            var data = Convert.FromBase64String(cypherText);
			
            bool hasSalt = false;
            byte[] salt = null;
			
            // A salted payload must be longer than the 16-byte header (8-byte marker plus 8-byte
            // salt); for example, 48 bytes split into a 16-byte header and 32 bytes of ciphertext.
            if (data.Length > c_SaltSizeBytes)
            {
                if (ByteArrayCompare(data, 0, PRIVATE_SALT, 0, 8))
                {
                    hasSalt = true;

                    salt = new byte[8];
                    System.Buffer.BlockCopy(data, 8, salt, 0, 8);
                }
            }

            byte[] cipherTextBytes;
            
            if (hasSalt)
            {
				
                int cipherLength = data.Length - c_SaltSizeBytes;
                cipherTextBytes = new byte[cipherLength];
                System.Buffer.BlockCopy(data, c_SaltSizeBytes, cipherTextBytes, 0, cipherLength);
            }
            else
            {
                // Without the marker the whole payload is treated as ciphertext, and the key and
                // IV come from the password alone.
                salt = new byte[0];
                cipherTextBytes = data;
            }


            byte[] iv, key;
            // Key and IV come from the password bytes followed by the salt, so decryption matches
            // only with the same password and salt.
            int keySize = GetIterationsForKeyDerivation(Encoding.UTF8.GetBytes(password), salt, out iv, out key);
			
            using (RijndaelManaged rijndaelManaged = new RijndaelManaged())
            {
                rijndaelManaged.Mode = CipherMode.CBC;
                rijndaelManaged.Padding = PaddingMode.PKCS7;
                rijndaelManaged.KeySize = keySize;
                rijndaelManaged.BlockSize = 128;
                rijndaelManaged.Key = key;
                rijndaelManaged.IV = iv;

                using (ICryptoTransform decryptor = rijndaelManaged.CreateDecryptor())
                {
                    byte[] decryptedData = decryptor.TransformFinalBlock(cipherTextBytes, 0, cipherTextBytes.Length);
                    return Encoding.UTF8.GetString(decryptedData);
                }
            }
        }

        /// <summary>
        /// A fresh random salt makes each result differ even for the same input; for example,
        /// "hello" gives 16 cipher bytes, a 32-byte payload and 44 Base64 characters.
        /// </summary>
        public static string GibberishAesEncrypt(string data, string password)
        {
            if (string.IsNullOrEmpty(data)) 
                return null;

            if (string.IsNullOrEmpty(password)) 
                return null;
				
            byte[] salt = GenerateSaltBytes();
			
            byte[] iv, key;
            int keySize = GetIterationsForKeyDerivation(Encoding.UTF8.GetBytes(password), salt, out iv, out key);
			
			using (RijndaelManaged rijndaelManaged = new RijndaelManaged())
			{
				rijndaelManaged.Mode = CipherMode.CBC;
				rijndaelManaged.Padding = PaddingMode.PKCS7;
				rijndaelManaged.KeySize = keySize;
				rijndaelManaged.BlockSize = 128;
				rijndaelManaged.Key = key;
				rijndaelManaged.IV = iv;
				
				
				using (var encryptor = rijndaelManaged.CreateEncryptor())
				{
					byte[] data2 = Encoding.UTF8.GetBytes(data);
					
					byte[] cipherTextBytes = encryptor.TransformFinalBlock(data2, 0, data2.Length);
					
					
					// The layout is marker, then the 8-byte salt, then the ciphertext, which is
					// the order GibberishAesDecrypt parses.
					byte[] q = new byte[cipherTextBytes.Length + salt.Length + PRIVATE_SALT.Length];
					System.Buffer.BlockCopy(PRIVATE_SALT, 0, q, 0, PRIVATE_SALT.Length);
					System.Buffer.BlockCopy(salt, 0, q, PRIVATE_SALT.Length, salt.Length);
					System.Buffer.BlockCopy(cipherTextBytes, 0, q, PRIVATE_SALT.Length + salt.Length, cipherTextBytes.Length);
					

					return Convert.ToBase64String(q);
				}
			}
        }

        #region Key Generation

        /// <summary>
        /// Sets both the PasswordDeriveBytes output length and the key length in
        /// GetIterationsForKeyDerivation, where it is bound by the 48-byte hash result.
        /// </summary>
        private static int GetKeySize()
        {
            return 256;
        }

        private static string GetHashAlgorithm()
        {
            return "MD5";
        }

        #endregion
    }
}
