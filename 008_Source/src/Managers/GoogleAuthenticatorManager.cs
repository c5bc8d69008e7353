using System;
using System.Security.Cryptography;
using System.Text;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>Time-based one-time passwords (RFC 6238, HMAC-SHA1, six digits) over a base-32 secret.</summary>
    public static class GoogleAuthenticatorManager
    {
        private const string Base32Alphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZ234567";

        public static string GenerateSecret()
        {
            var bytes = new byte[10];
            using (var random = RandomNumberGenerator.Create())
            {
                random.GetBytes(bytes);
            }

            return ToBase32(bytes);
        }

        /// <summary>The password of the current time step of <paramref name="intervalSeconds"/> seconds.</summary>
        public static string GetPassword(string secret, int intervalSeconds)
        {
            var step = DateTimeOffset.UtcNow.ToUnixTimeSeconds() / Math.Max(intervalSeconds, 1);
            var counter = BitConverter.GetBytes(step);
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(counter);
            }

            byte[] hash;
            using (var hmac = new HMACSHA1(FromBase32(secret)))
            {
                hash = hmac.ComputeHash(counter);
            }

            var offset = hash[hash.Length - 1] & 0x0F;
            var code = ((hash[offset] & 0x7F) << 24 | hash[offset + 1] << 16 | hash[offset + 2] << 8 | hash[offset + 3]) % 1000000;
            return code.ToString("D6");
        }

        private static string ToBase32(byte[] bytes)
        {
            var text = new StringBuilder();
            int buffer = 0, bits = 0;
            foreach (var b in bytes)
            {
                buffer = buffer << 8 | b;
                bits += 8;
                while (bits >= 5)
                {
                    text.Append(Base32Alphabet[(buffer >> (bits - 5)) & 31]);
                    bits -= 5;
                }
            }

            if (bits > 0)
            {
                text.Append(Base32Alphabet[(buffer << (5 - bits)) & 31]);
            }

            return text.ToString();
        }

        private static byte[] FromBase32(string text)
        {
            var bytes = new System.Collections.Generic.List<byte>();
            int buffer = 0, bits = 0;
            foreach (var c in (text ?? string.Empty).TrimEnd('=').ToUpperInvariant())
            {
                var value = Base32Alphabet.IndexOf(c);
                if (value < 0)
                {
                    continue;
                }

                buffer = buffer << 5 | value;
                bits += 5;
                if (bits >= 8)
                {
                    bytes.Add((byte)(buffer >> (bits - 8)));
                    bits -= 8;
                }
            }

            return bytes.ToArray();
        }
    }
}
