using System;
using System.IO;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using IxdaZo;
using Xunit;
using static RemoteDesktopManager.Tests.IxdaZoTests;

namespace RemoteDesktopManager.Tests
{
    public class IxdaZoFileTests : IClassFixture<FileServers>, IClassFixture<SshServer>
    {
        readonly FileServers servers;
        readonly SshServer ssh;

        public IxdaZoFileTests(FileServers servers, SshServer ssh)
        {
            this.servers = servers;
            this.ssh = ssh;
        }

        static byte[] Bytes(int count, int seed)
        {
            return Enumerable.Range(0, count).Select(i => (byte)(i * seed)).ToArray();
        }

        FtpClient NewFtp(string password)
        {
            return new FtpClient { Host = "127.0.0.1", Port = servers.FtpPort, User = FileServers.User, Password = Secret(password) };
        }

        WebDavClient NewWebDav(string password)
        {
            return new WebDavClient { Host = "127.0.0.1", Port = servers.DavPort, ResourcePath = "/dav", User = FileServers.User, Password = Secret(password) };
        }

        // Opening a file-transfer entry from the console start: the session is made from the entry (through the
        // builders where they exist), connected (the SSH key question answered) and its folder listed.
        [Theory]
        [InlineData(ConnectionType.SFTP)]
        [InlineData(ConnectionType.Scp)]
        [InlineData(ConnectionType.FtpNative)]
        public void OpeningAFileTransferEntryListsItsFolder(ConnectionType type)
        {
            bool ftp = type == ConnectionType.FtpNative;
            string folder = ftp ? "/" : ssh.RemoteDir;
            File.WriteAllText(Path.Combine(ftp ? servers.FtpRoot : ssh.RemoteDir, "listed.txt"), "12345");
            var entry = new Connection
            {
                Name = "Files",
                ConnectionType = type,
                Host = "127.0.0.1",
                HostPort = ftp ? servers.FtpPort : ssh.Port,
                HostUserName = ftp ? FileServers.User : SshServer.User,
                HostPassword = ftp ? FileServers.Password : SshServer.Password,
                Ftp = new FtpConnection { Directory = folder },
            };

            var lines = StartTests.Open(entry, "y\n").Split('\n').Select(l => l.TrimEnd()).ToList();

            Assert.Contains("Connected to 127.0.0.1:" + entry.HostPort + ", folder " + folder, lines);
            Assert.Contains("List: SUCCESS", lines);
            Assert.Contains("  listed.txt  5", lines);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void Ftp_LoginAndFileOperations(bool passive)
        {
            string local = Path.Combine(servers.Dir, "ftp-local");
            Directory.CreateDirectory(local);
            File.WriteAllText(Path.Combine(local, "a.txt"), "ftp text");
            var client = NewFtp(FileServers.Password);
            client.IsPassive = passive;
            Assert.True(Connect(client));
            Assert.Equal("/", client.HomeDir);

            Result(client, client.NewDir("/d"));
            Result(client, client.NewDir("/d/sub"));
            var bytes = Bytes(120000, 7);
            Result(client, client.Upload(bytes, "/d/data.bin"));
            Result(client, client.Upload(Path.Combine(local, "a.txt"), "/d"));
            Assert.Equal(new[] { "a.txt", "data.bin", "sub/" }, Names(client, "/d"));
            var listed = Result(client, client.List("/d/data.bin")).GetList().Single();
            Assert.Equal(bytes.Length, listed.Size);
            Assert.True(listed.LastModified > DateTime.Now.AddDays(-1));

            var back = new byte[bytes.Length];
            Result(client, client.Download("/d/data.bin", back));
            Assert.Equal(bytes, back);
            Result(client, client.Download("/d/a.txt", servers.Dir));
            Assert.Equal("ftp text", File.ReadAllText(Path.Combine(servers.Dir, "a.txt")));
            Result(client, client.Download("/d/data.bin", new byte[10]), CompletionCode.FAIL_BUFFER_TOO_SMALL);

            Result(client, client.Rename("/d/a.txt", "b.txt"));
            Result(client, client.Move("/d/b.txt", "/d/sub"));
            Assert.Equal("ftp text", File.ReadAllText(Path.Combine(servers.FtpRoot, "d", "sub", "b.txt")));
            Result(client, client.Delete("/d/data.bin"));
            Assert.Equal(new[] { "sub/" }, Names(client, "/d"));
            Result(client, client.Delete("/d"));
            Assert.False(Directory.Exists(Path.Combine(servers.FtpRoot, "d")));
            Result(client, client.List("/d"), CompletionCode.FAIL_PATH_DOES_NOT_EXIST);
            Disconnect(client);
            Assert.Equal(ConnectionState.Disconnected, client.State);
        }

        [Fact]
        public void Ftp_WrongPassword_IsRefused()
        {
            var client = NewFtp("wrong password");
            Assert.False(Connect(client));
            Assert.Equal(CompletionCode.FTP_FAIL_LOGGIN_DENIED, client.DisconnectionReason);
            Assert.Equal(ConnectionState.Disconnected, client.State);
        }

        [Theory]
        [InlineData(SslCertificateVerifyResponse.SSL_CERTIFICATE_ONE_TIME, true)]
        [InlineData(SslCertificateVerifyResponse.SSL_CERTIFICATE_ABORT, false)]
        public void Ftps_AsksForTheCertificate_ThenTransfers(SslCertificateVerifyResponse answer, bool accepted)
        {
            int prompts = 0;
            var client = NewFtp(FileServers.Password);
            client.Security = FtpClient.SecurityType.Explicit;
            client.SslCertificateVerify += (s, code, certificate) =>
            {
                prompts++;
                Assert.Equal(SslCertificateVerifyCode.SSL_CERTIFICATE_NOT_KNOWN, code);
                Assert.Contains("CN=127.0.0.1", certificate.Subject);
                return answer;
            };
            Assert.Equal(accepted, Connect(client));
            Assert.Equal(1, prompts);
            if (!accepted)
            {
                Assert.Equal(CompletionCode.FAIL_CERTIFICATE_UNTRUSTED, client.DisconnectionReason);
                return;
            }

            var bytes = Bytes(70000, 3);
            Result(client, client.Upload(bytes, "/tls.bin"));
            var back = new byte[bytes.Length];
            Result(client, client.Download("/tls.bin", back));
            Assert.Equal(bytes, back);
            Disconnect(client);
        }

        [Fact]
        public void Tftp_PutThenGet()
        {
            string local = Path.Combine(servers.Dir, "tftp-local"), back = Path.Combine(servers.Dir, "tftp-back");
            Directory.CreateDirectory(local);
            Directory.CreateDirectory(back);
            var bytes = Bytes(3000, 11);
            File.WriteAllBytes(Path.Combine(local, "t.bin"), bytes);
            var client = new TftpClient { Host = "127.0.0.1", Port = servers.TftpPort };
            Assert.True(Connect(client));

            Result(client, client.Upload(Path.Combine(local, "t.bin"), "/"));
            Assert.Equal(bytes, File.ReadAllBytes(Path.Combine(servers.TftpRoot, "t.bin")));
            Result(client, client.Download("/t.bin", back));
            Assert.Equal(bytes, File.ReadAllBytes(Path.Combine(back, "t.bin")));
            Result(client, client.Download("/missing.bin", back), CompletionCode.FAIL_PATH_DOES_NOT_EXIST);
            Disconnect(client);
        }

        [Fact]
        public void WebDav_FileOperations()
        {
            string local = Path.Combine(servers.Dir, "dav-local");
            Directory.CreateDirectory(local);
            File.WriteAllText(Path.Combine(local, "n.txt"), "dav text");
            var client = NewWebDav(FileServers.Password);
            Assert.True(Connect(client));
            Assert.Equal("/", client.HomeDir);

            Result(client, client.NewDir("/c"));
            Result(client, client.NewDir("/c/sub"));
            var bytes = Bytes(90000, 5);
            Result(client, client.Upload(bytes, "/c/data.bin"));
            Result(client, client.Upload(Path.Combine(local, "n.txt"), "/c"));
            Assert.Equal(new[] { "data.bin", "n.txt", "sub/" }, Names(client, "/c"));
            var listed = Result(client, client.List("/c/data.bin")).GetList().Single();
            Assert.Equal(bytes.Length, listed.Size);
            Assert.True(listed.LastModified > DateTime.Now.AddDays(-1));

            var back = new byte[bytes.Length];
            Result(client, client.Download("/c/data.bin", back));
            Assert.Equal(bytes, back);
            Result(client, client.Download("/c/n.txt", servers.Dir));
            Assert.Equal("dav text", File.ReadAllText(Path.Combine(servers.Dir, "n.txt")));

            Result(client, client.Move("/c/n.txt", "/c/sub"));
            Result(client, client.Copy("/c/data.bin", "/c/sub"));
            Result(client, client.Rename("/c/sub", "moved"));
            Assert.Equal(new[] { "data.bin", "n.txt" }, Names(client, "/c/moved"));
            Assert.Equal(bytes, File.ReadAllBytes(Path.Combine(servers.DavRoot, "c", "moved", "data.bin")));
            Result(client, client.Delete("/c/moved"));
            Assert.Equal(new[] { "data.bin" }, Names(client, "/c"));
            Result(client, client.Delete("/c"));
            Result(client, client.List("/c"), CompletionCode.FAIL_PATH_DOES_NOT_EXIST);
            Disconnect(client);
        }

        [Fact]
        public void WebDav_WrongPassword_IsRefused()
        {
            var client = NewWebDav("wrong password");
            Assert.False(Connect(client));
            Assert.Equal(CompletionCode.FAIL_PERMISSION_DENIED, client.DisconnectionReason);
            Assert.Equal(ConnectionState.Disconnected, client.State);
        }
    }
}
