using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Android.OS;
using Android.Support.V4.App;
using Daldevel.Utils;
using Daldevel.Utils.Android;
using Xunit;

namespace RemoteDesktopManager.Tests
{
    public class UtilsTests
    {
        public class Sample
        {
            public string Name { get; set; }
            public int Count { get; set; }
            public DayOfWeek Day { get; set; }
        }

        private static string NewTempFolder()
        {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "rdm-utils-" + Guid.NewGuid().ToString("N"))).FullName;
        }

        [Fact]
        public void EncryptionUtils_EncryptsDecryptsAndHashes()
        {
            foreach (var text in new[] { "secret", "pässwörd ✓ with a longer tail of text" })
            {
                string encrypted = EncryptionUtils.Encrypt(text, "key one");
                Assert.NotEqual(text, encrypted);
                Assert.Equal(text, EncryptionUtils.Decrypt(encrypted, "key one"));

                byte[] aesKey = EncryptionUtils.AesGenerateKey();
                byte[] aes = EncryptionUtils.AesWithIVEncrypt(Encoding.UTF8.GetBytes(text), aesKey);
                Assert.Equal(text, Encoding.UTF8.GetString(EncryptionUtils.AesWithIVDecrypt(aes, aesKey)));

                Assert.Equal(text, EncryptionUtils.GibberishAesDecrypt(EncryptionUtils.GibberishAesEncrypt(text, "pw"), "pw"));

                var salted = new MemoryStream();
                Assert.True(EncryptionUtils.EncryptWithSalt(new MemoryStream(Encoding.UTF8.GetBytes(text)), salted, "pass", "salt value", "16 bytes vector!"));
                Assert.Equal(text, Encoding.UTF8.GetString(EncryptionUtils.DecryptWithSalt(salted.ToArray(), "pass", "salt value", "16 bytes vector!")));
            }

            Assert.Null(EncryptionUtils.Encrypt((string)null, "key"));
            Assert.Null(EncryptionUtils.Decrypt("not base64 !", "key"));
            Assert.Null(EncryptionUtils.AesWithIVDecrypt(new byte[4], EncryptionUtils.AesGenerateKey()));

            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", EncryptionUtils.CreateMD5Hash("abc"));
            Assert.Equal("a9993e364706816aba3e25717850c26c9cd0d89d", EncryptionUtils.CreateSHA1Hash("abc"));
            Assert.StartsWith("ddaf35a193617aba", EncryptionUtils.CreateSHAHash("abc"));
            Assert.Equal("W9zBRr9gdU5qBCQmCJV1x1oAPwidJzmDnexYuWTsOEM=", EncryptionUtils.CreateHMACSHA256Hash("what do ya want for nothing?", "Jefe"));
            Assert.Null(EncryptionUtils.CreateMD5Hash(""));
            string salt = EncryptionUtils.GenerateSalt();
            Assert.Equal(EncryptionUtils.HashPassword("pw", salt, "SHA256"), EncryptionUtils.HashPassword("pw", salt, "SHA256"));
            Assert.NotEqual(EncryptionUtils.HashPassword("pw", salt, "SHA256"), EncryptionUtils.HashPassword("pw", EncryptionUtils.GenerateSalt(), "SHA256"));
        }

        [Fact]
        public void Compression_RoundTripsStringsBytesAndStreams()
        {
            string longText = string.Concat(Enumerable.Range(0, 20000).Select(i => "line " + i + "\n"));
            foreach (var text in new[] { "short text é", longText })
            {
                Assert.Equal(text, CompressionUtils.DecompressBase64AsString(CompressionUtils.CompressStringBase64(text)));

                byte[] bytes = Encoding.UTF8.GetBytes(text);
                foreach (var mode in new[] { CompressionUtilsMode.GZip, CompressionUtilsMode.gzip, CompressionUtilsMode.DotNetDeflateStream, CompressionUtilsMode.None })
                {
                    Assert.Equal(bytes, CompressionUtils.Decompress(CompressionUtils.CompressBytes(bytes, mode), mode));
                }

                Stream packed = StreamUtils.GetCompressedGZipStream(new MemoryStream(bytes));
                Assert.Equal(bytes, StreamUtils.ReadFully(StreamUtils.GetUncompressedGZipStream(packed)));
            }

            Assert.True(CompressionUtils.CompressBytes(Encoding.UTF8.GetBytes(longText), CompressionUtilsMode.GZip).Length < longText.Length / 4);
            Assert.ThrowsAny<IOException>(() => CompressionUtils.Decompress(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 }, CompressionUtilsMode.GZip));
        }

        [Fact]
        public void SerializationUtils_RoundTripsXml()
        {
            var samples = new[] { new Sample { Name = "a <&> b", Count = 3, Day = DayOfWeek.Friday }, new Sample { Name = null, Count = -1 } };
            string folder = NewTempFolder();
            foreach (var sample in samples)
            {
                string xml = SerializationUtils.SaveObjectToString(sample);
                Assert.True(SerializationUtils.IsXml(xml));
                var fromString = SerializationUtils.LoadObjectFromString<Sample>(xml, false);
                var fromBytes = SerializationUtils.LoadObjectFromBytes<Sample>(SerializationUtils.SaveObjectToBytes(sample));
                string file = Path.Combine(folder, "s.xml");
                SerializationUtils.SaveObjectToFile(file, sample);
                var fromFile = SerializationUtils.LoadObjectFromFile<Sample>(file);
                foreach (var copy in new[] { fromString, fromBytes, fromFile })
                {
                    Assert.Equal(sample.Name, copy.Name);
                    Assert.Equal(sample.Count, copy.Count);
                    Assert.Equal(sample.Day, copy.Day);
                }
            }

            Assert.False(SerializationUtils.IsXml("plain"));
            Assert.Null(SerializationUtils.LoadObjectFromBytes<Sample>(null, false));
            Assert.NotNull(SerializationUtils.LoadObjectFromBytes<Sample>(new byte[0]));
            Assert.Null(SerializationUtils.LoadObjectFromFile(Path.Combine(folder, "missing.xml"), typeof(Sample)));
            Directory.Delete(folder, true);
        }

        [Fact]
        public void StringAndSecureStringHelpers()
        {
            foreach (var text in new[] { "p@ss", "long pässword with spaces" })
            {
                var secure = text.ToSecureString();
                Assert.Equal(text, secure.FromSecureString());
                Assert.Equal(text, secure.SecureStringToString());
                Assert.False(secure.IsNullOrEmpty());
            }

            Assert.True(((System.Security.SecureString)null).IsNullOrEmpty());
            Assert.True(new string[0].IsNullOrEmpty());
            Assert.False(new System.Collections.Generic.List<int> { 1 }.IsNullOrEmpty());
            Assert.Equal("", ((string)null).NullToEmpty());
            Assert.Equal("abc", "\"abc\"".RemoveQuotes());
            Assert.Equal("http://host/", "http://host".EnsureTraillingString(StringUtils.SLASH));
            Assert.Equal("http://host/", "http://host/".EnsureTraillingString(StringUtils.SLASH));
            Assert.Equal("0AFF10", new byte[] { 10, 255, 16 }.ByteArrayToHexString());
            Assert.Equal(new byte[] { 10, 255, 16 }, StringUtils.HexStringToByteArray("0AFF10"));
            Assert.Equal("0AFF10", ArrayUtils.BytesToString(new byte[] { 10, 255, 16 }));
            Assert.True("3F2504E0-4F89-11D3-9A0C-0305E82C3301".IsGuid());
            Assert.False("not a guid".IsGuid());
            Assert.Equal(Guid.Parse("3F2504E0-4F89-11D3-9A0C-0305E82C3301"), ((object)"3F2504E0-4F89-11D3-9A0C-0305E82C3301").ToGuid());
            Assert.True("Abc".AreCaseInsensitiveEquals("aBC"));
            Assert.Equal("1 day 2 hour(s) 3 min 4 sec", StringUtils.FormatTimeSpan(new TimeSpan(1, 2, 3, 4)));
            Assert.Equal("2 day(s) 1 hour 1 sec", StringUtils.FormatTimeSpan(new TimeSpan(2, 1, 0, 1)));
            Assert.Equal("1 day 1 hour(s) 1 min 1 sec", StringUtils.FormatTimeSpan(90061));
            Assert.Equal("a", StringUtils.TrimAfter("a,b", ",", true));
            Assert.Equal("a,", StringUtils.TrimAfter("a,b", ",", false));
            Assert.Equal("", StringUtils.TrimAfter(null, ",", true));
            Assert.Equal(new[] { 1, 2 }, new[] { 1, 2, 3 }.DistinctBy(i => i % 2).ToArray());
            Assert.Equal(7, new int[0].Aggregate((a, b) => a + b, 7));
        }

        [Fact]
        public void DateUtils_FormatsAndBoundsDates()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                Assert.Equal("Friday the 1st of March, 2024", DateUtils.ToStringWithDaySuffix(new DateTime(2024, 3, 1)));
                Assert.Equal("Saturday the 23rd of March, 2024", DateUtils.ToStringWithDaySuffix(new DateTime(2024, 3, 23)));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }

            var date = new DateTime(2024, 2, 10, 15, 30, 0);
            Assert.Equal(new DateTime(2024, 2, 1), DateUtils.GetStartOfMonth(date));
            Assert.Equal(new DateTime(2024, 2, 29, 23, 59, 0), DateUtils.GetEndOfMonth(date));
            Assert.Equal(new DateTime(2024, 2, 10, 23, 59, 59), DateUtils.GetEndOfDay(date));
            Assert.Equal(1000, DateUtils.GetUnixTimestamp(new DateTime(1970, 1, 1, 0, 16, 40, DateTimeKind.Utc)));
            Assert.True(DateUtils.IsBetween(date.AddDays(-1), date.AddDays(1), date));
            Assert.False(DateUtils.IsBetween(date.AddDays(1), date.AddDays(2), date));
            Assert.Equal("1 day 2 hours 1 minute", DateUtils.FormatDaysHoursMinutesSeconds(new TimeSpan(1, 2, 1, 0), "days", "day", "hours", "hour", "minutes", "minute", "seconds", "second"));
            Assert.Null(DateUtils.ConvertUtcToLocalTime(null));
        }

        [Fact]
        public void DataSetAndDataUtils_ReadRowsAndReaders()
        {
            var table = new DataTable("T");
            table.Columns.Add("Id", typeof(int));
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("On", typeof(bool));
            table.Rows.Add(1, "one", true);
            table.Rows.Add(2, DBNull.Value, DBNull.Value);
            var dataSet = new DataSet();
            dataSet.Tables.Add(table);

            DataRow row = DataSetUtils.FindDataRow(table, "Name", "one");
            Assert.Equal(1, DataSetUtils.ReadValueAsInt(row, "Id"));
            Assert.True(DataSetUtils.ReadValueAsBool(row, "On"));
            Assert.Null(DataSetUtils.FindDataRow(table, "Name", "none"));
            Assert.Equal("", DataSetUtils.ReadValueAsString(table.Rows[1], "Name"));
            Assert.Null(DataSetUtils.ReadValueAsString(table.Rows[1], "Name", true));
            Assert.Null(DataSetUtils.ReadValueAsBool(table.Rows[1], "On"));
            Assert.Null(DataSetUtils.ReadValueAsInt(row, "Missing"));
            Assert.True(DataSetUtils.IsNullOrDBNull(DBNull.Value));
            Assert.Equal(new[] { "one", "" }, DataSetUtils.ReadStringArrayFromColumn(dataSet, "Name"));

            using (IDataReader reader = table.CreateDataReader())
            {
                Assert.True(reader.Read());
                Assert.Equal(1, DataUtils.ReadInt(reader, 0, -1));
                Assert.Equal("one", DataUtils.ReadString(reader, 1));
                Assert.True(DataUtils.ReadBoolean(reader, 0));
                Assert.True(reader.Read());
                Assert.Null(DataUtils.ReadString(reader, 1));
                Assert.Equal(-1, DataUtils.ReadInt(reader, 2, -1));
            }

            Assert.Equal(5, DataUtils.ReadInt(null, 0, 5));
        }

        [Fact]
        public void ReflectionUtils_SetsAndGetsByName()
        {
            var sample = new Sample();
            ReflectionUtils.SetPropertyValue(sample, "Count", "42");
            ReflectionUtils.SetPropertyValue(sample, "Day", "Monday");
            ReflectionUtils.SetPropertyValue(sample, "Name", "n");
            Assert.Equal(42, ReflectionUtils.GetPropertyValue(sample, "Count"));
            Assert.Equal(DayOfWeek.Monday, sample.Day);
            Assert.Equal("n", ReflectionUtils.GetPropertyValue(sample, "Name"));
            Assert.True(ReflectionUtils.HasProperty(sample, "Name"));
            Assert.False(ReflectionUtils.SetPropertyValue(sample, "Missing", "1", true));
            Assert.Throws<ArgumentException>(() => ReflectionUtils.SetPropertyValue(sample, "Missing", "1"));
            Assert.Equal(new[] { "Name", "Count", "Day" }, ReflectionUtils.GetProperties<Sample>());
            Action action = SampleCallback;
            Assert.Equal("SampleCallback", action.ExtractDelegateMethodName());
        }

        private static void SampleCallback()
        {
        }

        [Fact]
        public void MacAddressAndNetworkHelpers()
        {
            Assert.True(MACAddressUtils.TryConvertToByteArray("00-1a-2B-3c-4D-5e", out byte[] mac));
            Assert.Equal(new byte[] { 0x00, 0x1A, 0x2B, 0x3C, 0x4D, 0x5E }, mac);
            Assert.True(MACAddressUtils.TryConvertToString(mac, out string text));
            Assert.Equal("00:1A:2B:3C:4D:5E", text);
            Assert.False(MACAddressUtils.TryConvertToByteArray("00:1a:2b:3c:4d", out _));
            Assert.False(MACAddressUtils.TryConvertToByteArray("zz:1a:2b:3c:4d:5e", out _));
            Assert.False(MACAddressUtils.TryConvertToString(new byte[3], out _));

            Assert.True(NetworkUtils.IsCurrentMachine("127.0.0.1"));
            Assert.True(NetworkUtils.IsCurrentMachine("LocalHost"));
            Assert.True(NetworkUtils.IsCurrentMachine(System.Environment.MachineName));
            Assert.False(NetworkUtils.IsCurrentMachine("203.0.113.77"));
            Assert.False(NetworkUtils.IsCurrentMachine(""));
        }

        [Fact]
        public void StreamAndFileHelpers_OnTempFolderAndLoopback()
        {
            string folder = NewTempFolder();
            var port = new TcpListener(IPAddress.Loopback, 0);
            port.Start();
            string prefix = "http://127.0.0.1:" + ((IPEndPoint)port.LocalEndpoint).Port + "/";
            port.Stop();
            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            var server = new Thread(() =>
            {
                for (int i = 0; i < 3; i++)
                {
                    var context = listener.GetContext();
                    byte[] body = Encoding.UTF8.GetBytes("served " + context.Request.Url.AbsolutePath);
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            }) { IsBackground = true };
            server.Start();
            try
            {
                Assert.Equal("served /a.txt", StreamUtils.ReadFileContentFromWeb(prefix + "a.txt"));
                string target = Path.Combine(folder, "dl", "b.txt");
                Assert.True(StreamUtils.DownloadFileFromWeb(prefix + "b.txt", false, target));
                Assert.Equal("served /b.txt", FileUtils.ReadAllText(target));
                Assert.Equal("served /c", new StreamReader(StreamUtils.ReadFileStreamFromWeb(prefix + "c", false)).ReadToEnd());
                Assert.Null(StreamUtils.ReadFileContentFromWeb(""));
            }
            finally
            {
                listener.Stop();
            }

            string source = Path.Combine(folder, "src");
            FileUtils.CreateDirectory(Path.Combine(source, "sub"));
            FileUtils.SaveStringToFile(Path.Combine(source, "sub", "x.txt"), "12345");
            FileUtils.SaveStringToFile(Path.Combine(source, "y.txt"), "abc");
            string copy = Path.Combine(folder, "copy");
            Assert.True(FileUtils.CopyFiles(source, copy));
            Assert.Equal("12345", File.ReadAllText(Path.Combine(copy, "sub", "x.txt")));
            Assert.Equal(new FileInfo(Path.Combine(source, "sub", "x.txt")).Length + new FileInfo(Path.Combine(source, "y.txt")).Length, FileUtils.GetDirectorySize(copy, true));
            Assert.False(FileUtils.CopyFiles(source, null));
            Assert.Equal("512 B", FileUtils.GetDisplayFileSize(512));
            Assert.Equal(Path.Combine("..", "src", "y.txt"), FileUtils.GetRelativePath(copy, Path.Combine(source, "y.txt")));

            Assert.Equal("/tmp/", FileUtils.IncludeTraillingSlash("/tmp"));
            Assert.Equal("/tmp/", FileUtils.IncludeTraillingSlash("/tmp/"));
            Assert.Equal("/home", FileUtils.IncludeStartingSlash("home"));
            Assert.Equal("/tmp", FileUtils.ExcludeTraillingSlash("/tmp/"));
            Assert.Equal("a/b", FileUtils.Combine("a/", "/b", "/"));
            Assert.Equal("ab", "a\0b".TrimIllegalPathChars());

            string locked = Path.Combine(source, "y.txt");
            Assert.False(FileUtils.IsFileLocked(locked));
            using (new FileStream(locked, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
            {
                Assert.True(FileUtils.IsFileLocked(locked));
            }

            Assert.False(FileUtils.IsFileLocked(locked));
            Assert.True(FileUtils.DeleteDirectory(folder, true, true, true, false, null, null));
            Assert.False(Directory.Exists(folder));
        }

        [Fact]
        public void AndroidHelpers_OverTheHost()
        {
            var bundle = new Bundle();
            bundle.PutInt("n", 7);
            bundle.PutString("s", "text");
            bundle.PutEnum("e", DayOfWeek.Sunday);
            bundle.PutString("bad", "NotADay");
            Assert.Equal(7, bundle.GetIntSafe("n", 1));
            Assert.Equal(1, bundle.GetIntSafe("missing", 1));
            Assert.Equal(3, ((Bundle)null).GetIntSafe("n", 3));
            Assert.Equal("text", bundle.GetStringSafe("s", "d"));
            Assert.Equal("d", bundle.GetStringSafe("x", "d"));
            Assert.True(bundle.GetBooleanSafe("x", true));
            Assert.Equal(DayOfWeek.Sunday, bundle.GetEnumSafe("e", DayOfWeek.Monday));
            Assert.Equal(DayOfWeek.Monday, bundle.GetEnumSafe("bad", DayOfWeek.Monday));

            var colors = ColorUtils.GetColorList();
            Assert.Equal(136, colors.Count);
            Assert.Equal(colors.Select(c => c.Value.GetHue()).OrderBy(h => h), colors.Select(c => c.Value.GetHue()));
            Assert.True(ColorUtils.IsLightColor(Android.Graphics.Color.White));
            Assert.False(ColorUtils.IsLightColor(Android.Graphics.Color.Navy));

            Assert.Equal(new[] { DayOfWeek.Sunday, DayOfWeek.Saturday }, EnumUtils.GetEnumValues(new[] { DayOfWeek.Monday, DayOfWeek.Tuesday, DayOfWeek.Wednesday, DayOfWeek.Thursday, DayOfWeek.Friday }).ToArray());
            Assert.Equal(7, EnumUtils.GetEnumValues<DayOfWeek>().Count);
            Assert.Null(EnumUtils.GetEnumValues<int>());

            Assert.True(VersionUtils.IsVersionGreater(new Version(2, 1), 2, 0));
            Assert.False(VersionUtils.IsVersionGreater(new Version(2, 0, 5), 2, 0, 5));
            Assert.True(VersionUtils.IsVersionGreaterOrEqualTo(new Version(2, 0), 2, 0));
            Assert.True(VersionUtils.IsValid("1.2.3"));
            Assert.False(VersionUtils.IsValid("one"));
            Assert.Equal("1.2.3", VersionUtils.ToLinuxVersion("1.2.3.4"));

            ThreadUtils.UIThreadID = Thread.CurrentThread.ManagedThreadId;
            Assert.True(ThreadUtils.IsOnUIThread);
            bool onOther = true;
            RunOnNewThread(() => onOther = ThreadUtils.IsOnUIThread);
            Assert.False(onOther);

            Assert.NotNull(ApplicationUtils.GetApplicationContext());
            int runs = 0;
            ApplicationUtils.SetCurrentActivity(null);
            RunOnNewThread(() => Assert.False(ApplicationUtils.RunOnUIThreadNoActivity(() => runs++)));
            ApplicationUtils.SetCurrentActivity(new FragmentActivity());
            RunOnNewThread(() => Assert.True(ApplicationUtils.RunOnUIThread(activity => runs++)));
            Assert.Equal(1, runs);

            Assert.Equal("Google_Pixel 3_unknown", EnvironmentUtils.MachineName);
            Assert.Equal("Android_9_P", EnvironmentUtils.UserName);

            Assert.Equal("&lt;a href=&quot;x&quot;&gt;&amp;", HtmlUtils.HtmlEncode("<a href=\"x\">&"));
            Assert.Equal("<b>", HtmlUtils.HtmlDecode("&lt;b&gt;"));
            Assert.Equal("a%20b%2Fc", HtmlUtils.UrlEncode("a b/c"));
            Assert.Equal("a b/c", HtmlUtils.UrlDecode("a%20b%2Fc"));
            Assert.Null(HtmlUtils.UrlEncode(null));
            Assert.Equal("a+b%26c", Daldevel.Utils.HttpUtility.UrlEncode("a b&c"));
            Assert.Equal("a b&c", Daldevel.Utils.HttpUtility.UrlDecode("a+b%26c"));
            Assert.Equal("&lt;i&gt;", Daldevel.Utils.HttpUtility.HtmlEncode("<i>"));
            var query = Daldevel.Utils.HttpUtility.ParseQueryString("x=1&y=a%20b");
            Assert.Equal("1", query["x"]);
            Assert.Equal("a b", query["y"]);
            Assert.Null(query["z"]);
        }

        private static void RunOnNewThread(Action action)
        {
            Exception error = null;
            var thread = new Thread(() =>
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    error = e;
                }
            });
            Android.OS.Looper.MainLooper.ToString();
            thread.Start();
            thread.Join();
            if (error != null)
            {
                throw error;
            }
        }
    }
}
