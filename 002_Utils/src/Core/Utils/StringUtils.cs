/*
 * Gathers string helpers as static and extension methods: SecureString conversion and comparison,
 * hex and Base64 encoding, gzip compression to Base64 text, byte-size and time-span formatting,
 * quoting, trimming, splitting, and HTML or XML escaping. The only shared state is the lazily
 * created read-only empty SecureString, which ToSecureString returns for empty input. Several
 * helpers build on one another. SplitLines normalizes line breaks through ReplaceXmlLine before
 * splitting, and FirstLine uses SplitLines. EnsureQuote and QuoteDBString go through QuoteString,
 * and TrimAfter uses NullToEmpty and SubString. CompressString and DecompressString share one
 * layout: a 4-byte length prefix followed by gzip data.
 */
using System.Text.RegularExpressions;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Net.Mail;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using System.IO;
using System.IO.Compression;
using System.Xml.Linq;
using System.Globalization;

namespace Daldevel.Utils
{
    public static class StringUtils
    {
        public const string SLASH = "/";

        #region Secure String Manipulation

        /// <summary>
        /// Cached empty SecureString, built on the first read of EmptySecureString and then shared
        /// by every caller, which is why it is made read-only.
        /// </summary>
        private static SecureString _emptySecureString;

        [DllImport("user32.dll")]
        static extern short VkKeyScan(char ch);

        public static SecureString EmptySecureString
        {
            get
            {
                if (_emptySecureString == null)
                {
                    _emptySecureString = new SecureString();
                    // Made read-only right after creation so callers sharing this instance cannot
                    // change it; SecureString rejects any later modification of a read-only
                    // instance.
                    _emptySecureString.MakeReadOnly();
                }

                return _emptySecureString;
            }
        }

        /// <summary>
        /// Uses invariant-culture rules with case ignored. string.Compare treats two nulls as equal
        /// and sorts null before any text, so null against non-null returns false.
        /// </summary>
        public static bool AreCaseInsensitiveEquals(this string value1, string value2)
        {
            return string.Compare(value1, value2, StringComparison.InvariantCultureIgnoreCase) == 0;
        }

        /// <summary>
        /// Compares the contents of two SecureStrings by copying each into unmanaged memory and
        /// then into managed strings. Two nulls are equal, exactly one null is unequal, and
        /// differing lengths return false before any unmanaged copy is made.
        /// </summary>
        public static bool AreEqual(SecureString secureString1, SecureString secureString2)
        {
            if (secureString1 == null)
            {
                if (secureString2 == null)
                {
                    return true;
                }
            }

            if (secureString1 == null)
            {
                return false;
            }

            if (secureString2 == null)
            {
                return false;
            }

            // Cheap length test first. For example, lengths 3 and 4 return false at once without
            // decrypting either value.
            if (secureString1.Length != secureString2.Length)
            {
                return false;
            }

            // Both pointers start at zero so the finally block frees only buffers that were
            // actually allocated. If the second copy throws, only the first buffer is freed.
            IntPtr valuePtr1 = IntPtr.Zero;
            IntPtr valuePtr2 = IntPtr.Zero;
            try
            {
                valuePtr1 = Marshal.SecureStringToGlobalAllocUnicode(secureString1);
                valuePtr2 = Marshal.SecureStringToGlobalAllocUnicode(secureString2);
                string value1 = Marshal.PtrToStringUni(valuePtr1);
                string value2 = Marshal.PtrToStringUni(valuePtr2);
                // Ordinal, case-sensitive comparison of the decoded texts.
                return value1 != null && value1.Equals(value2);
            }
            finally
            {
                // ZeroFree clears each unmanaged buffer before releasing it.
                if (valuePtr1 != IntPtr.Zero) Marshal.ZeroFreeGlobalAllocUnicode(valuePtr1);
                if (valuePtr2 != IntPtr.Zero) Marshal.ZeroFreeGlobalAllocUnicode(valuePtr2);
            }
        }
        #endregion

        /// <summary>
        /// Produces two uppercase hex digits per byte, high nibble first, with no separators. Null
        /// yields null and an empty array yields an empty string; for example { 0x0F, 0xA2 } gives
        /// "0FA2".
        /// </summary>
        public static string ByteArrayToHexString(this byte[] array)
        {
            if (array == null)
                return null;

            int length = array.Length;
            if (length == 0) return string.Empty;

            var ret = new StringBuilder();

            for (int i = 0; i < length; i++)
            {
                byte by;
                by = array[i];
                byte h1 = by;
                // h1 becomes the high nibble. For 0xA2, shifting right by 4 gives 10, and b2 below
                // keeps the low nibble 2.
                h1 >>= 4;

                byte b2 = (byte)(by & 15);
                // Nibbles 10 to 15 map to 'A' to 'F' by offset from 'A', and 0 to 9 map to '0' to
                // '9'. So the high nibble 10 gives 'A' and the low nibble 2 gives '2'.
                if (h1 >= 10)
                    ret.Append((char)('A' + h1 - 10));
                else
                    ret.Append((char)('0' + h1));

                if (b2 >= 10)
                    ret.Append((char)('A' + b2 - 10));
                else
                    ret.Append((char)('0' + b2));
            }

            return ret.ToString();
        }

        /// <summary>
        /// Counts exact character matches of c. Null or empty text gives 0.
        /// </summary>
        public static int CharCount(string displayName, char c)
        {
            if (string.IsNullOrEmpty(displayName))
            {
                return 0;
            }

            int count = 0;
            foreach (char ch in displayName)
            {
                if (ch == c)
                {
                    count++;
                }
            }

            return count;
        }

        /// <summary>
        /// Shortens text to at most maxChars characters, putting three dots at the end when there
        /// is room for them. Null, empty, or maxChars below 1 return the text unchanged. For
        /// example, "abcdefgh" with 6 gives "abc...", while with 3 it gives "abc" because no room
        /// is left for dots.
        /// </summary>
        public static string CompactString3Dots(string text, int maxChars)
        {
            if (string.IsNullOrEmpty(text) || maxChars < 1)
            {
                return text;
            }

            if (maxChars == 0)
            {
                return string.Empty;
            }

            if (text.Length <= maxChars)
            {
                return text;
            }

            if (maxChars <= 3)
            {
                return text.Substring(0, maxChars);
            }

            return text.Substring(0, maxChars - 3) + "...";
        }

        /// <summary>
        /// Gzips the UTF-8 bytes of text and returns Base64 of a buffer laid out as a 4-byte
        /// uncompressed length, in BitConverter's machine byte order, followed by the gzip data.
        /// DecompressString reads exactly this layout back.
        /// </summary>
        public static string CompressString(string text)
        {
            //Convert String to array of bytes
            byte[] buffer = Encoding.UTF8.GetBytes(text);

            var memoryStream = new MemoryStream();
            // leaveOpen is true so that disposing the gzip stream flushes the last compressed
            // block without closing memoryStream, which is still read afterwards.
            using (var gZipStream = new GZipStream(memoryStream, CompressionMode.Compress, true))
            {
                gZipStream.Write(buffer, 0, buffer.Length);
            }

            // Rewind before reading the compressed bytes back out.
            memoryStream.Position = 0;

            var compressedData = new byte[memoryStream.Length];
            memoryStream.Read(compressedData, 0, compressedData.Length);

            // Four extra leading bytes are reserved for the length prefix, and the compressed data
            // is copied in starting at offset 4.
            var gZipBuffer = new byte[compressedData.Length + 4];
            Buffer.BlockCopy(compressedData, 0, gZipBuffer, 4, compressedData.Length);
            // The prefix stores the UTF-8 byte count, not the character count. For the single
            // character é it stores 2.
            Buffer.BlockCopy(BitConverter.GetBytes(buffer.Length), 0, gZipBuffer, 0, 4);
            return Convert.ToBase64String(gZipBuffer);
        }

        /// <summary>
        /// Joins the elements of any array with spacer between them, appending each element as an
        /// object through StringBuilder. Null elements add no text but still get the spacer before
        /// them, so { "a", null, "b" } with "," gives "a,,b". A null array gives an empty string.
        /// </summary>
        public static string Concat(Array strings, string spacer)
        {
            var result = new StringBuilder();

            if (strings != null)
            {
                for (int i = 0; i < strings.Length; i++)
                {
                    if (strings.GetValue(i) == null)
                    {
                        result.Append(i == 0 ? string.Empty : spacer);
                    }
                    else
                    {
                        result.Append(i == 0 ? string.Empty : spacer);
                        result.Append(strings.GetValue(i));
                    }
                }
            }

            return result.ToString();
        }

        public static byte[] DecodeBase64(string value)
        {
            return Convert.FromBase64String(value);
        }

        /// <summary>
        /// Reverses CompressString. It decodes the Base64, reads the 4-byte uncompressed length
        /// prefix, gunzips the remaining bytes into a buffer of exactly that size, and then decodes
        /// the buffer as UTF-8.
        /// </summary>
        public static string DecompressString(string compressedText)
        {
            //Read the number of bytes from the stream
            byte[] gZipBuffer = Convert.FromBase64String(compressedText);
            using (var memoryStream = new MemoryStream())
            {
                // dataLength sizes the output buffer. A decoded buffer shorter than 4 bytes makes
                // ToInt32 throw.
                int dataLength = BitConverter.ToInt32(gZipBuffer, 0);
                memoryStream.Write(gZipBuffer, 4, gZipBuffer.Length - 4);

                var buffer = new byte[dataLength];

                // Rewind so the gzip reader starts at the first compressed byte.
                memoryStream.Position = 0;
                using (var gZipStream = new GZipStream(memoryStream, CompressionMode.Decompress))
                {
                    int bytesRead = 0;
                    // Read can return fewer bytes than requested, so this loops until the buffer
                    // is full. A zero read means the stream ended early, and the rest of the
                    // buffer is left as zero bytes.
                    while (bytesRead < buffer.Length)
                    {
                        int read = gZipStream.Read(buffer, bytesRead, buffer.Length - bytesRead);
                        if (read == 0)
                        {
                            break;
                        }

                        bytesRead += read;
                    }
                }

                // Decodes the whole buffer, including any zero bytes left unfilled when the stream
                // ended early.
                return Encoding.UTF8.GetString(buffer);
            }
        }

        public static string EncodeBase64(byte[] bytes)
        {
            return Convert.ToBase64String(bytes);
        }

        /// <summary>
        /// Wraps the value in double quotes unless it already both starts and ends with one; null
        /// or empty is returned unchanged. A single lone quote character counts as already quoted.
        /// With escapeQuote, inner quotes first become backslash-quote, so a"b becomes "a\"b" in
        /// quotes.
        /// </summary>
        public static string EnsureQuote(string sessionName, bool escapeQuote = false)
        {
            if (string.IsNullOrEmpty(sessionName))
            {
                return sessionName;
            }

            if (sessionName.StartsWith("\""))
            {
                if (sessionName.EndsWith("\""))
                {
                    return sessionName;
                }
            }

            if (escapeQuote)
            {
                if (sessionName.Contains("\""))
                {
                    sessionName = sessionName.Replace("\"", "\\\"");
                }
            }

            return QuoteString(sessionName);
        }

        /// <summary>
        /// Appends '/' only when it is missing. Null or empty input stays unchanged.
        /// </summary>
        public static string EnsureTraillingSlash(string str)
        {
            return EnsureTraillingString(str, "/");
        }

        /// <summary>
        /// EndsWith here uses culture-sensitive comparison because no StringComparison is passed.
        /// An empty trail changes nothing, since every string ends with it.
        /// </summary>
        public static string EnsureTraillingString(this string str, string trail)
        {
            if (string.IsNullOrEmpty(str))
            {
                return str;
            }

            if (str.EndsWith(trail))
            {
                return str;
            }

            return str + trail;
        }

        /// <summary>
        /// Null or empty gives default(T), which is the zero value for an enum. Otherwise
        /// Enum.Parse matches names case-sensitively, throws for unknown names, and also accepts
        /// numeric text such as "5".
        /// </summary>
        public static T EnumParse<T>(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return default(T);
            }

            return (T)Enum.Parse(typeof(T), value);
        }

        /// <summary>
        /// Text without any \r or \n is returned without splitting. Otherwise the first element of
        /// SplitLines is returned, so "a\rb" gives "a". When the text holds a \r\n pair, only such
        /// pairs split it, so "a\nb\r\nc" gives "a\nb".
        /// </summary>
        public static string FirstLine(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }

            if (!text.Contains("\n") && !text.Contains("\r"))
            {
                return text;
            }

            string[] lines = SplitLines(text);

            return lines[0];
        }

        /// <summary>
        /// Casting to ulong wraps negative sizes, so -1 becomes 18446744073709551615 and is
        /// formatted in GB.
        /// </summary>
        public static string FormatByteToString(long size, bool emptyZero = false)
        {
            return FormatByteToString((ulong)size, emptyZero);
        }

        /// <summary>
        /// Picks a binary unit by thresholds: under 1024 is B, under 1048576 (1024 squared) is KB,
        /// under 1073741824 (1024 cubed) is MB, and anything larger is GB. With emptyZero, 0 yields
        /// an empty string instead of "0 B".
        /// </summary>
        public static string FormatByteToString(ulong size, bool emptyZero = false)
        {
            if (emptyZero)
            {
                if (size == 0)
                {
                    return string.Empty;
                }
            }

            if (size < 1024)
            {
                string size1 = size == 0 ? "0" : size.ToString(CultureInfo.InvariantCulture);
                return size1 + " B";
            }

            if (size < 1048576)
            {
                double size1 = size / 1024d;
                // The "#.##" format keeps at most two decimals and drops trailing zeros and a bare
                // decimal point. So 1536 bytes gives "1.5 KB" and 2048 gives "2 KB"; the invariant
                // culture keeps the period as separator.
                string str = size1.ToString("#.##", CultureInfo.InvariantCulture);
                return str + " KB";
            }

            string size2;
            // For example, 5242880 bytes divides to exactly 5 and gives "5 MB".
            if (size < 1073741824)
            {
                size2 = (size / 1048576d).ToString("#.##", CultureInfo.InvariantCulture);
                return size2 + " MB";
            }

            size2 = (size / 1073741824d).ToString("#.##", CultureInfo.InvariantCulture);
            return size2 + " GB";
        }

        /// <summary>
        /// Input is already in kilobytes, so each unit is one step above FormatByteToString's:
        /// under 1024 is KB, under 1048576 is MB, and the rest is GB. Values below 1, whether zero
        /// or negative, print as whole numbers in KB, so -3 gives "-3 KB".
        /// </summary>
        public static string FormatKiloByteToString(long size)
        {
            if (size < 1)
            {
                string size1 = size == 0 ? "0" : size.ToString(CultureInfo.InvariantCulture);
                return size1 + " KB";
            }
            else if (size < 1024)
            {
                double size1 = size;
                var str = size1.ToString("#.##", CultureInfo.InvariantCulture);
                return str + " KB";
            }
            else if (size < 1024 * 1024)
            {
                // For example, 1536 KB gives "1.5 MB".
                var str = (size / 1024d).ToString("#.##", CultureInfo.InvariantCulture);
                return str + " MB";
            }
            else
            {
                // 3145728 KB divided by 1048576 gives "3 GB".
                string size1 = (size / (double)(1024 * 1024)).ToString("#.##", CultureInfo.InvariantCulture);
                return size1 + " GB";
            }
        }

        /// <summary>
        /// Writes the two coordinates separated by a comma, so (3, 4) gives "3,4".
        /// </summary>
        public static string FormatPoint(Point point)
        {
            return string.Format("{0},{1}", point.X, point.Y);
        }

        public static string FormatRectangle(RectangleF rect)
        {
            // The int casts truncate toward zero, so an X of 2.9 becomes 2 and -1.5 becomes -1.
            return string.Format("{0},{1},{2},{3}", (int)rect.X, (int)rect.Y, (int)rect.Width, (int)rect.Height);
        }

        public static string FormatRectangle(Rectangle rect)
        {
            return string.Format("{0},{1},{2},{3}", rect.X, rect.Y, rect.Width, rect.Height);
        }

        /// <summary>
        /// Builds a phrase from the Days, Hours, Minutes and Seconds components, leaving out zero
        /// parts and ignoring milliseconds. Each part ends with a space that the final TrimEnd
        /// removes. For example, 1 day, 2 hours, 0 minutes and 5 seconds gives "1 day 2 hour(s) 5
        /// sec". A zero or negative span gives an empty string, because negative components never
        /// pass the &gt; 0 tests.
        /// </summary>
        public static string FormatTimeSpan(TimeSpan timeSpan)
        {
            string days;
            if (timeSpan.Days > 1)
            {
                days = timeSpan.Days + " day(s) ";
            }
            else
            {
                if (timeSpan.Days > 0)
                {
                    days = "1 day ";
                }
                else
                {
                    days = string.Empty;
                }
            }

            string hours;
            if (timeSpan.Hours > 1)
            {
                hours = timeSpan.Hours + " hour(s) ";
            }
            else
            {
                if (timeSpan.Hours > 0)
                {
                    hours = "1 hour ";
                }
                else
                {
                    hours = string.Empty;
                }
            }

            string minutes;
            if (timeSpan.Minutes > 1)
            {
                minutes = timeSpan.Minutes + " min ";
            }
            else
            {
                if (timeSpan.Minutes > 0)
                {
                    minutes = "1 min ";
                }
                else
                {
                    minutes = string.Empty;
                }
            }

            string seconds;
            if (timeSpan.Seconds > 1)
            {
                seconds = timeSpan.Seconds + " sec ";
            }
            else
            {
                if (timeSpan.Seconds > 0)
                {
                    seconds = "1 sec ";
                }
                else
                {
                    seconds = string.Empty;
                }
            }

            return (days + hours + minutes + seconds).TrimEnd();
        }

        /// <summary>
        /// Splits a count of seconds into days, hours, minutes and seconds by successive division,
        /// subtracting each unit's share before computing the next. For example, 90061 gives 1 day
        /// with 3661 left, then 1 hour with 61 left, then 1 min with 1 left, producing "1 day 1
        /// hour(s) 1 min 1 sec". Zero or negative input gives an empty string.
        /// </summary>
        public static string FormatTimeSpan(int seconds)
        {
            string days = string.Empty;
            string hours = string.Empty;
            string minutes = string.Empty;
            string sec = string.Empty;

            // 24 * 3600 is 86400 seconds per day. Integer division drops the remainder, which is
            // then carried down to the hours.
            var day = seconds / (24 * 3600);
            if (day > 1)
            {
                days = day + " day(s) ";
                seconds = seconds - (day * 60 * 60 * 24);
            }
            else if (day > 0)
            {
                days = day + " day ";
                seconds = seconds - (day * 60 * 60 * 24);
            }

            var hour = seconds / (3600);
            if (hour > 1)
            {
                hours = hour + " hour(s) ";
                seconds = seconds - (hour * 60 * 60);
            }
            else if (hour > 0)
            {
                hours = hour + " hour(s) ";
                seconds = seconds - (hour * 60 * 60);
            }

            var min = seconds / 60;
            if (min > 1)
            {
                minutes = min + " min ";
                seconds = seconds - (min * 60);
            }
            else if (min > 0)
            {
                minutes = min + " min ";
                seconds = seconds - (min * 60);
            }

            if (seconds == 1)
            {
                sec = "1 sec ";
            }
            else if (seconds > 0)
            {
                sec = seconds + " sec ";
            }

            return (days + hours + minutes + sec).TrimEnd();
        }

        /// <summary>
        /// Decodes UTF-8. Null stays null and an empty array gives an empty string; invalid byte
        /// sequences are replaced by the decoder instead of throwing.
        /// </summary>
        public static string FromBytes(byte[] data)
        {
            if (data == null)
            {
                return null;
            }

            if (data.Length == 0)
            {
                return string.Empty;
            }

            return Encoding.UTF8.GetString(data);
        }

        /// <summary>
        /// Copies a SecureString's characters into a managed string. A disposed instance is treated
        /// as empty because its Length throws ObjectDisposedException, and that exception is caught
        /// here.
        /// </summary>
        public static string FromSecureString(this SecureString value)
        {
            if (value == null)
            {
                return null;
            }

            try
            {
                if (value.Length == 0)
                {
                    return string.Empty;
                }
            }
            catch (ObjectDisposedException)
            {
                return string.Empty;
            }

            // The unmanaged copy is zeroed and freed in the finally block even if the conversion
            // throws.
            IntPtr valuePtr = Marshal.SecureStringToGlobalAllocUnicode(value);
            try
            {
                return (Marshal.PtrToStringUni(valuePtr));
            }
            finally
            {
                Marshal.ZeroFreeGlobalAllocUnicode(valuePtr);
            }
        }

        /// <summary>
        /// Computes a 32-bit hash by reading the string's UTF-16 data one int, meaning two chars,
        /// at a time into two interleaved accumulators. Each accumulator is mixed by a shift-add
        /// step and an XOR, and the two are combined at the end. The result depends only on the
        /// characters, so equal strings give equal values in every run. It requires compiling with
        /// unsafe code enabled.
        /// </summary>
        public static int GetHashCode32(string s)
        {
            unsafe
            {
                fixed (char* str = s)
                {
                    char* chPtr = str;
                    int num1 = 0x15051505;
                    int num2 = num1;
                    var numPtr = (int*)chPtr;
                    // i counts the chars still to read, and each pass consumes up to four:
                    // numPtr[0] feeds num1 and numPtr[1] feeds num2. When 2 or fewer chars remain,
                    // only num1 is updated. An empty string skips the loop and combines the two
                    // seed values.
                    for (int i = s.Length; i > 0; i -= 4)
                    {
                        // (x << 5) + x multiplies by 33, and x >> 27 adds back the top five bits,
                        // sign-extended, before the XOR.
                        num1 = (((num1 << 5) + num1) + (num1 >> 0x1b)) ^ numPtr[0];
                        if (i <= 2)
                        {
                            break;
                        }

                        num2 = (((num2 << 5) + num2) + (num2 >> 0x1b)) ^ numPtr[1];
                        numPtr += 2;
                    }

                    return num1 + (num2 * 0x5d588b65);
                }
            }
        }

        /// <summary>
        /// Returns the text between the first startWith found at or after startIndex and the next
        /// endWith after it, excluding both markers. Null signals a missing argument, and an empty
        /// string signals a marker that was not found. For example, "x[ab]y" from 0 with "[" and
        /// "]" gives "ab".
        /// </summary>
        public static string GetStringBetween(string text, int startIndex, string startWith, string endWith)
        {
            if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(startWith) || string.IsNullOrEmpty(endWith))
            {
                return null;
            }

            int indexOfStart = text.IndexOf(startWith, startIndex, StringComparison.Ordinal);
            if (indexOfStart < 0)
            {
                return string.Empty;
            }

            // Moving past the start marker keeps it out of the result. It also stops the end
            // search from matching inside the start marker when the two share characters, such as
            // "--" and "-".
            indexOfStart += startWith.Length;

            int indexOfLast = text.IndexOf(endWith, indexOfStart, StringComparison.Ordinal);
            if (indexOfLast < 0)
            {
                return string.Empty;
            }

            return text.Substring(indexOfStart, indexOfLast - indexOfStart);
        }

        /// <summary>
        /// Convert a string of hex digits to a byte array.
        /// </summary>
        /// <param name="hex"> A string containing hex digits. </param>
        /// <returns> Array of bytes. </returns>
        public static byte[] HexStringToByteArray(string hex)
        {
            if (string.IsNullOrEmpty(hex))
            {
                return new byte[0];
            }
            // Each even index starts a two-digit pair parsed in base 16, so "0FA2" gives { 0x0F,
            // 0xA2 }. With an odd length, the final Substring call runs past the end and throws.
            return Enumerable.Range(0, hex.Length)
                .Where(x => x % 2 == 0)
                .Select(x => Convert.ToByte(hex.Substring(x, 2), 16))
                .ToArray();
        }

        /// <summary>
        /// Lists the start positions of value in str using ordinal matching, without overlaps, and
        /// returns an empty array for null or empty str. For example, "aaaa" with "aa" gives { 0, 2
        /// }.
        /// </summary>
        public static int[] IndexOfAll(string str, string value)
        {
            if (string.IsNullOrEmpty(str))
            {
                return new int[0];
            }

            var indexes = new List<int>();

            int index = 0;
            while (true)
            {
                index = str.IndexOf(value, index, StringComparison.Ordinal);
                if (index == -1)
                {
                    return indexes.ToArray();
                }

                indexes.Add(index);
                // Resuming after the whole match is what prevents overlapping hits.
                index = index + value.Length;
            }
        }

        /// <summary>
        /// Accepts ASCII letters and digits only. Null or empty returns false, even though the
        /// pattern alone would match an empty string.
        /// </summary>
        public static bool IsAlphaNumeric(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return false;
            }

            // A new Regex is constructed on every call.
            var regex = new Regex(@"^[a-zA-Z0-9]*$");
            return regex.IsMatch(text);
        }

        /// <summary>
        /// Accepts only ASCII '0' to '9', so other Unicode digits fail. An empty string returns
        /// true because the loop never runs.
        /// </summary>
        public static bool IsDigitsOnly(string str)
        {
            foreach (char c in str)
            {
                if (c < '0' || c > '9')
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Parses with MailAddress and accepts the input only if the parsed address equals it
        /// exactly, so input with a display name is rejected. Any parse exception, including one
        /// for null, returns false.
        /// </summary>
        public static bool IsEmailFormatValid(string email)
        {
            try
            {
                var addr = new MailAddress(email);
                return addr.Address == email;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// The invariant culture keeps number formatting independent of the machine's locale, so
        /// 1.5 always prints with a period.
        /// </summary>
        public static string FormatInvariant(this string format, params object[] args)
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, format, args);
        }

        /// <summary>
        /// Relies on the Guid constructor accepting its standard string forms. Any exception,
        /// including the one for null, yields false.
        /// </summary>
        public static bool IsGuid(this string value)
        {
            try
            {
                var guid = new Guid(value);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Accepts 0-9, a-f and A-F with no prefix. Null or empty counts as valid, and length is
        /// not checked, so "ABC" passes.
        /// </summary>
        public static bool IsHexString(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return true;
            }

            foreach (char c in str)
            {
                if (c < '0' || c > '9')
                {
                    if (c < 'a' || c > 'f')
                    {
                        if (c < 'A' || c > 'F')
                        {
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Case-insensitive prefix test for HTTP, so https and any name starting with those four
        /// letters also match.
        /// </summary>
        public static bool IsHttp(string filename)
        {
            if (string.IsNullOrEmpty(filename))
            {
                return false;
            }

            return filename.ToUpperInvariant().StartsWith("HTTP");
        }

        /// <summary>
        /// Compares with current-culture rules and case ignored. A null entry matches a null value.
        /// </summary>
        public static bool IsInList(string[] list, string value)
        {
            foreach (string entry in list)
            {
                if (string.Compare(entry, value, StringComparison.CurrentCultureIgnoreCase) == 0)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Treats null, zero length and a disposed instance (whose Length throws
        /// ObjectDisposedException) as empty, in the same way FromSecureString does.
        /// </summary>
        public static bool IsNullOrEmpty(this SecureString value)
        {
            if (value == null)
            {
                return true;
            }

            try
            {
                if (value.Length == 0)
                {
                    return true;
                }
            }
            catch (ObjectDisposedException)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Whitespace-only strings count as empty, because Trim removes Unicode white space.
        /// </summary>
        public static bool IsNullOrEmptyTrim(this string value)
        {
            if (value == null)
            {
                return true;
            }

            return string.IsNullOrEmpty(value.Trim());
        }

        public static bool IsRtf(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return false;
            }

            // Case-sensitive prefix test, so any leading whitespace before the RTF header makes it
            // false.
            return value.StartsWith(@"{\rtf");
        }

        public static string NullToEmpty(this string str)
        {
            if (str == null)
            {
                return string.Empty;
            }

            return str;
        }

        /// <summary>
        /// Doubles each single quote and then wraps the text in single quotes, so it's becomes
        /// 'it''s'. Null becomes '' because string concatenation treats null as empty.
        /// </summary>
        public static string QuoteDBString(string str)
        {
            return QuoteString(str == null ? str : str.Replace("'", "''"), "'");
        }

        public static string QuoteString(string str, string quote)
        {
            return quote + str + quote;
        }

        public static string QuoteString(string str)
        {
            return QuoteString(str, "\"");
        }

        /// <summary>
        /// Drops any characters before the first '&lt;' found within the first seven characters,
        /// removing a preamble such as a byte order mark in front of markup. Text with no '&lt;' in
        /// that window, or that already starts with '&lt;', is returned unchanged.
        /// </summary>
        public static string RemoveBOM(string str)
        {
            if (string.IsNullOrEmpty(str))
                return str;

            var startIndex = str.IndexOf("<", 0, Math.Min(7, str.Length), StringComparison.Ordinal);
            if (startIndex <= 0)
                return str;

            return str.Substring(startIndex);
        }

        public static string RemoveDoubleAmpersand(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            // Replace scans left to right and does not rescan its output, so "&&&" becomes "&&"
            // and "&&&&" becomes "&&".
            return value.Replace("&&", "&");
        }

        /// <summary>
        /// Whatever ArrayUtils.IsNullOrEmpty accepts is returned as the same reference. Otherwise a
        /// new array is built that drops null and empty entries and keeps order and whitespace-only
        /// lines.
        /// </summary>
        public static string[] RemoveEmptyStrings(string[] lines)
        {
            if (ArrayUtils.IsNullOrEmpty(lines))
            {
                return lines;
            }

            var result = new List<string>();
            foreach (string line in lines)
            {
                if (!string.IsNullOrEmpty(line))
                {
                    result.Add(line);
                }
            }

            return result.ToArray();
        }

        /// <summary>
        /// Strips at most one double quote from each end, checking the two ends separately, so a
        /// value with only a leading quote loses just that one. A one-character string is kept even
        /// if it is a quote, while two quotes become an empty string.
        /// </summary>
        public static string RemoveQuotes(this string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return str;
            }

            if (str.Length == 1)
            {
                return str;
            }

            if (str.StartsWith("\""))
            {
                str = str.Substring(1, str.Length - 1);
            }

            if (str.EndsWith("\""))
            {
                str = str.Substring(0, str.Length - 1);
            }

            return str;
        }

        public static string RemoveTraillingSlash(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            // Removes only one slash, so "a//" becomes "a/".
            if (value.EndsWith("/"))
            {
                return value.Substring(0, value.Length - 1);
            }

            return value;
        }

        public static string ReplaceEnterForWeb(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }

            // \r\n pairs are replaced first so that each pair becomes a single <br/> rather than
            // two. Null input gives an empty string.
            return text
                .Replace("\r\n", "<br/>")
                .Replace("\r", "<br/>")
                .Replace("\n", "<br/>");
        }

        /// <summary>
        /// Replaces the first ordinal occurrence; a null replacement simply deletes the match. For
        /// example, "a-b-c" with "-" and "+" gives "a+b-c".
        /// </summary>
        public static string ReplaceFirst(this string value, string match, string replacement)
        {
            if (string.IsNullOrEmpty(value) || string.IsNullOrEmpty(match))
            {
                return value;
            }

            if (replacement == null)
            {
                replacement = string.Empty;
            }

            int pos = value.IndexOf(match, StringComparison.Ordinal);
            if (pos < 0)
            {
                return value;
            }

            return value.Substring(0, pos) + replacement + value.Substring(pos + match.Length, value.Length - pos - match.Length);
        }

        /// <summary>
        /// Same as ReplaceFirst but acts on the last occurrence, so "a-b-c" gives "a-b+c".
        /// </summary>
        public static string ReplaceLast(string value, string match, string replacement)
        {
            if (string.IsNullOrEmpty(value) || string.IsNullOrEmpty(match))
            {
                return value;
            }

            if (replacement == null)
            {
                replacement = string.Empty;
            }

            int pos = value.LastIndexOf(match, StringComparison.Ordinal);
            if (pos < 0)
            {
                return value;
            }

            return value.Substring(0, pos) + replacement + value.Substring(pos + match.Length, value.Length - pos - match.Length);
        }

        /// <summary>
        /// Turns lone \r and lone \n into \r\n. Text already containing any \r\n pair is returned
        /// untouched, even if it also holds lone breaks. For example, "a\nb\rc" gives
        /// "a\r\nb\r\nc".
        /// </summary>
        public static string ReplaceXmlLine(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            if (value.Contains("\r\n"))
            {
                return value;
            }

            if (value.IndexOf("\n", StringComparison.Ordinal) < 0)
            {
                if (value.IndexOf("\r", StringComparison.Ordinal) < 0)
                {
                    return value;
                }
            }

            // Mapping every break to \r before the single expansion step keeps a \n from being
            // expanded twice.
            return value.Replace("\r\n", "\r").Replace("\n", "\r").Replace("\r", "\r\n");
        }

        public static string Reverse(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            // Reverses UTF-16 code units one at a time.
            char[] chars = value.ToCharArray();
            Array.Reverse(chars);
            return new string(chars);
        }

        /// <summary>
        /// Works like FromSecureString but only null is handled up front; there is no check for
        /// empty or disposed instances.
        /// </summary>
        public static string SecureStringToString(this SecureString value)
        {
            if (value == null)
            {
                return null;
            }

            IntPtr valuePtr = Marshal.SecureStringToGlobalAllocUnicode(value);
            try
            {
                return (Marshal.PtrToStringUni(valuePtr));
            }
            finally
            {
                Marshal.ZeroFreeGlobalAllocUnicode(valuePtr);
            }
        }

        /// <summary>
        /// Splits on line breaks and keeps empty entries, so "a\r\n" gives "a" and an empty string;
        /// null or empty input gives an empty array. Because ReplaceXmlLine leaves text with any
        /// \r\n alone, "a\r\nb\nc" splits only at the pair, giving "a" and "b\nc".
        /// </summary>
        public static string[] SplitLines(string lines)
        {
            if (string.IsNullOrEmpty(lines))
            {
                return new string[0];
            }

            lines = ReplaceXmlLine(lines);
            return lines.Split(new string[] { "\r\n" }, StringSplitOptions.None);
        }

        /// <summary>
        /// Splits on splitChar except inside single- or double-quoted runs, and keeps the quote
        /// characters in the parts. A quote of one kind inside a run of the other kind is literal.
        /// For example, a,"b,c",d gives a, "b,c" and d. An empty input gives an empty array.
        /// </summary>
        public static string[] SplitWithQuotedSupport(string stringToSplit, char splitChar = ',', StringSplitOptions options = StringSplitOptions.None)
        {
            char[] sessionChars = stringToSplit.ToCharArray();

            var args = new List<string>();
            string quotedString = string.Empty;
            bool isDoubleQuote = false;
            bool isSingleQuote = false;
            int counter = 0;
            foreach (char c in sessionChars)
            {
                counter++;

                if (c == '"' && !isSingleQuote)
                {
                    isDoubleQuote = !isDoubleQuote;
                }

                if (c == '\'' && !isDoubleQuote)
                {
                    isSingleQuote = !isSingleQuote;
                }

                if (c != splitChar)
                {
                    quotedString += c;
                }
                else if (c == splitChar && (isDoubleQuote || isSingleQuote))
                {
                    quotedString += c;
                }
                else
                {
                    args.Add(quotedString);
                    quotedString = string.Empty;
                }

                // After the last character the pending part is added. So input ending in splitChar
                // yields a trailing empty part: "a," gives "a" and "".
                if (counter == sessionChars.Length)
                {
                    args.Add(quotedString);
                    quotedString = string.Empty;
                }

            }

            // Any option other than None only filters out empty parts; nothing is trimmed.
            if (options == StringSplitOptions.None)
            {
                return args.ToArray();
            }

            return args.Where(c => !String.IsNullOrEmpty(c)).ToArray();
        }

        public static string StringToHtml(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return str;
            }

            // Ampersands are escaped first so the entities added afterwards are not escaped a
            // second time. Carriage returns are then dropped and each \n becomes <br>, so \r\n
            // yields a single <br>.
            str = str.Replace("&", "&amp;");
            str = str.Replace("<", "&lt;");
            str = str.Replace(">", "&gt;");
            str = str.Replace("\"", "&quot;");
            str = str.Replace("'", "&#39;");
            str = str.Replace("\r", string.Empty);
            str = str.Replace("\n", "<br>");

            return str;
        }

        public static string SubString(string value, int startIndex, int maxLength)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            // Clamps the length to what remains after startIndex, so "abcdef" from 4 with 10 gives
            // "ef". A startIndex past the end or a negative maxLength still makes Substring throw.
            maxLength = Math.Min(maxLength, value.Length - startIndex);
            return value.Substring(startIndex, maxLength);
        }

        /// <summary>
        /// UTF-8 encoding. Null maps to null and empty to an empty array, matching FromBytes.
        /// </summary>
        public static byte[] ToBytes(string text)
        {
            if (text == null)
            {
                return null;
            }

            if (text == string.Empty)
            {
                return new byte[0];
            }

            return Encoding.UTF8.GetBytes(text);
        }

        public static T ToEnum<T>(string name, T defaultValue = default(T))
        {
            Type enumType = typeof(T);
            // Enum.IsDefined matches names case-sensitively. Only names it accepts are parsed, and
            // any other name returns defaultValue without throwing.
            if (Enum.IsDefined(enumType, name))
            {
                return (T)Enum.Parse(enumType, name, true);
            }

            return defaultValue;
        }

        /// <summary>
        /// Upper-cases only the first character, using current-culture rules, and keeps the rest as
        /// is, so "hello World" gives "Hello World".
        /// </summary>
        public static string ToFirstLetterUpperCase(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }
            if (value.Length == 1) return value.ToUpper();

            char head = value[0];
            return head.ToString(CultureInfo.InvariantCulture).ToUpper() + value.Substring(1);
        }

        /// <summary>
        /// Accepts null (giving Guid.Empty), a boxed Guid, or any object whose ToString text parses
        /// as a Guid. An empty ToString gives Guid.Empty, and unparsable text makes the Guid
        /// constructor throw.
        /// </summary>
        public static Guid ToGuid(this object guid)
        {
            if (guid == null)
            {
                return Guid.Empty;
            }

            if (guid is Guid)
            {
                return (Guid)guid;
            }

            string value = guid.ToString();
            if (string.IsNullOrEmpty(value))
            {
                return Guid.Empty;
            }

            return new Guid(value);
        }

        public static string ToHexString(Guid value)
        {
            // Guid.ToByteArray stores the first three fields little-endian. So
            // 00112233-4455-6677-8899-aabbccddeeff gives 33221100554477668899AABBCCDDEEFF.
            return ByteArrayToHexString(value.ToByteArray());
        }

        /// <summary>
        /// int.Parse uses the current culture and allows surrounding whitespace and a leading sign.
        /// Any failure, including overflow, returns defaultValue.
        /// </summary>
        public static int ToInt(string value, int defaultValue = 0)
        {
            if (string.IsNullOrEmpty(value))
            {
                return defaultValue;
            }

            try
            {
                return int.Parse(value);
            }
            catch
            {
                return defaultValue;
            }
        }

        public static string ToNotNull(string value, string defaultValue)
        {
            if (value == null)
            {
                return defaultValue;
            }

            return value;
        }

        /// <summary>
        /// Unlike ToNotNull, an empty string is also replaced by defaultValue.
        /// </summary>
        public static string ToNotNullOrEmpty(string value, string defaultValue)
        {
            if (string.IsNullOrEmpty(value))
            {
                return defaultValue;
            }

            return value;
        }

        /// <summary>
        /// Lower-cases everything and then capitalizes each word with invariant title casing.
        /// Spaces are kept, so "HELLO world" gives "Hello World".
        /// </summary>
        public static string ToPascalCase(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return str;
            }

            str = str.ToLowerInvariant();
            return CultureInfo.InvariantCulture.TextInfo.ToTitleCase(str);
        }

        /// <summary>
        /// Empty input returns the shared read-only EmptySecureString, so the result cannot be
        /// appended to in that case. Any other string gets a new, writable SecureString filled
        /// character by character.
        /// </summary>
        public static SecureString ToSecureString(this string s)
        {
            if (s == null)
            {
                return null;
            }

            if (s.Length == 0)
            {
                return EmptySecureString;
            }

            char[] chArray = s.ToCharArray();
            var str = new SecureString();
            foreach (char ch in chArray)
            {
                str.AppendChar(ch);
            }

            return str;
        }

        public static string ToSentenceCase(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return str;
            }

            // Upper-cases the first character and lower-cases all the rest with current-culture
            // rules, so "hELLO World" gives "Hello world".
            return str.Substring(0, 1).ToUpper() + str.Substring(1, str.Length - 1).ToLower();
        }

        /// <summary>
        /// Puts suffix between items only, never after the last, so { "a", "b" } with ";" gives
        /// "a;b". A null array gives null, a single item is returned as is, and null items add no
        /// text.
        /// </summary>
        public static string ToString(string[] strings, string suffix)
        {
            if (strings == null)
            {
                return null;
            }

            if (strings.Length == 0)
            {
                return string.Empty;
            }

            if (strings.Length == 1)
            {
                return strings[0];
            }

            int count = 0;
            var sb = new StringBuilder();
            foreach (string str in strings)
            {
                sb.Append(str);
                count++;
                if (count < strings.Length)
                {
                    sb.Append(suffix);
                }
            }

            return sb.ToString();
        }

        public static string ToString(string[] strings)
        {
            // Joins the items with \r\n line breaks.
            return ToString(strings, "\r\n");
        }

        /// <summary>
        /// Cuts str at the first ordinal occurrence of seperator, keeping the separator unless
        /// deleteSeparator is true. A null str gives an empty string. For example, "key=value" with
        /// "=" gives "key", or "key=" when the separator is kept.
        /// </summary>
        public static string TrimAfter(string str, string seperator, bool deleteSeparator)
        {
            string result = NullToEmpty(str);

            int index = result.IndexOf(seperator, StringComparison.Ordinal);
            if (index > -1)
            {
                result = SubString(str, 0, index);
                if (!deleteSeparator)
                {
                    result += seperator;
                }
            }

            return result;
        }

        public static string TrimCrlLfEnd(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }

            // Trailing \n characters are trimmed before trailing \r. So "a\r\n" gives "a", but
            // "a\n\r" keeps its \n and gives "a\n".
            return text.TrimEnd('\n').TrimEnd('\r');
        }

        public static string TrimDots(string text)
        {
            // Removes one trailing "..." only from text of at least 4 characters, so "..." alone
            // stays and "ab...." becomes "ab.".
            if (string.IsNullOrEmpty(text) || (text.Length < 4))
            {
                return text;
            }

            if (text.EndsWith("..."))
            {
                return text.Substring(0, text.Length - 3);
            }

            return text;
        }

        public static string TrimEnd(string value, string toTrim)
        {
            return TrimEnd(value, toTrim, true);
        }

        /// <summary>
        /// Strips toTrim from the end repeatedly, so "a.x.x" with ".x" gives "a". The
        /// case-insensitive branch compares upper-invariant copies but cuts the original by
        /// toTrim.Length.
        /// </summary>
        public static string TrimEnd(string value, string toTrim, bool caseSensitive)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            if (caseSensitive)
            {
                while (value.EndsWith(toTrim))
                {
                    value = value.Substring(0, value.Length - toTrim.Length);
                }
            }
            else
            {
                while (value.ToUpperInvariant().EndsWith(toTrim.ToUpperInvariant()))
                {
                    value = value.Substring(0, value.Length - toTrim.Length);
                }
            }

            return value;
        }

        public static string TrimStart(this string value, string toTrim)
        {
            return TrimStart(value, toTrim, true);
        }

        /// <summary>
        /// Strips toTrim from the start repeatedly, so "xxab" with "x" gives "ab". The
        /// case-insensitive branch compares upper-invariant copies and cuts the original.
        /// </summary>
        public static string TrimStart(string value, string toTrim, bool caseSensitive)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            if (caseSensitive)
            {
                while (value.StartsWith(toTrim))
                {
                    value = value.Substring(toTrim.Length, value.Length - toTrim.Length);
                }
            }
            else
            {
                while (value.ToUpperInvariant().StartsWith(toTrim.ToUpperInvariant()))
                {
                    value = value.Substring(toTrim.Length, value.Length - toTrim.Length);
                }
            }

            return value;
        }

        public static string Trunc(string value, int maxLength, bool addEllipsis = false)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            // With addEllipsis the kept part is maxLength - 3 characters, trimmed of white space,
            // plus "...", so "hello world" with 8 gives "hello...". Trimming can make the result
            // shorter than maxLength.
            if (value.Length > maxLength)
            {
                if (addEllipsis)
                    return value.Substring(0, maxLength - 3).Trim() + "...";
                return value.Substring(0, maxLength);
            }

            return value;
        }

        public static string XmlEncode(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return str;
            }

            // XElement escapes the text when it is serialized as the content of an element named
            // R. The cut then removes the 3-character "<R>" in front and the 4-character "</R>" at
            // the end, 7 in total. For example, "a<b" serializes as "<R>a&lt;b</R>" and yields
            // "a&lt;b".
            string xmlString = new XElement("R", str).ToString();
            return xmlString.Substring(3, xmlString.Length - 7);
        }

        public static string XmlToString(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return str;
            }

            // Decodes the five entities that StringToHtml produces, doing &amp; last so that
            // "&amp;lt;" becomes "&lt;" rather than "<". The <br> tags that StringToHtml adds are
            // not turned back into line breaks.
            str = str.Replace("&lt;", "<");
            str = str.Replace("&gt;", ">");
            str = str.Replace("&quot;", "\"");
            str = str.Replace("&#39;", "'");
            str = str.Replace("&amp;", "&");

            return str;
        }
    }
}
