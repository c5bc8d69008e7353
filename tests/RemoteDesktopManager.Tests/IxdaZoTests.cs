using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using IxdaZo;
using Xunit;

namespace RemoteDesktopManager.Tests
{
    public class IxdaZoTests : IClassFixture<SshServer>
    {
        readonly SshServer server;

        public IxdaZoTests(SshServer server)
        {
            this.server = server;
            global::IxdaZo.IxdaZo.SshKnownHostsPath = null;
        }

        internal static SecretString Secret(string text)
        {
            var secret = new SecretString();
            foreach (char c in text)
            {
                secret.AppendChar(c);
            }

            secret.MakeReadOnly();
            return secret;
        }

        /// <summary>Connects as SFTPDataSourceSession does: Connect, then wait for Connected or Disconnected.</summary>
        internal static bool Connect(IIxdaZoClient client)
        {
            var done = new ManualResetEventSlim();
            bool connected = false;
            client.Connected += (s, e) => { connected = true; Assert.False(string.IsNullOrEmpty(client.HomeDir)); done.Set(); };
            client.Disconnected += (s, e) => done.Set();
            Assert.Equal(CompletionCode.SUCCESS, client.Connect());
            Assert.True(done.Wait(30000));
            return connected;
        }

        internal static void Disconnect(IIxdaZoClient client)
        {
            var done = new ManualResetEventSlim();
            client.Disconnected += (s, e) => done.Set();
            client.Disconnect();
            Assert.True(done.Wait(10000));
        }

        /// <summary>Waits for a transfer as SFTPDataSourceSession does and checks that it succeeded.</summary>
        internal static IIxdaZoResult Result(IIxdaZoClient client, IntPtr transferId, CompletionCode expected = CompletionCode.SUCCESS)
        {
            Assert.NotEqual(IntPtr.Zero, transferId);
            IIxdaZoResult result = null;
            for (int i = 0; i < 1500 && result == null; i++)
            {
                ITransferProgress progress = client.PeekTransferProgress(transferId);
                if (progress == null || progress.Completed)
                {
                    result = client.GetCompletedTransfer(transferId);
                }
                else
                {
                    Thread.Sleep(20);
                }
            }

            Assert.NotNull(result);
            Assert.Equal(expected, result.Result);
            return result;
        }

        internal static string[] Names(IIxdaZoClient client, string path)
        {
            return Result(client, client.List(path)).GetList().Select(i => i.Name + (i.IsDirectory ? "/" : "")).OrderBy(n => n).ToArray();
        }

        SftpClient NewSftp()
        {
            var client = new SftpClient { Host = "127.0.0.1", Port = server.Port, User = SshServer.User };
            client.SshServerAuthentication += (s, code, fingerprint) => SshServerAuthenticationResponse.SSH_SERVER_AUTHENTICATION_ONE_TIME;
            return client;
        }

        [Fact]
        public void SecretString_KeepsTextAndLength()
        {
            var secret = Secret("pässwörd€1");
            Assert.Equal(10, secret.Length);
            IntPtr text = secret.Get();
            Assert.Equal("pässwörd€1", Marshal.PtrToStringUni(text));
            Marshal.FreeHGlobal(text);
            Assert.Throws<InvalidOperationException>(() => secret.AppendChar('x'));
            Assert.Equal(0, new SecretString().Length);

            secret = null;
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        [Fact]
        public void Sftp_PasswordLogin_FileOperations()
        {
            string dir = server.RemoteDir + "/sftp", local = Path.Combine(server.Dir, "sftp");
            Directory.CreateDirectory(local);
            File.WriteAllText(Path.Combine(local, "file.txt"), "from a file");
            var client = NewSftp();
            client.Password = Secret(SshServer.Password);
            Assert.True(Connect(client));
            Assert.Equal(server.Home, client.HomeDir);
            Assert.Contains(Path.GetFileName(server.RemoteDir) + "/", Names(client, client.HomeDir));

            Result(client, client.NewDir(dir));
            Result(client, client.NewDir(dir + "/sub"));
            var bytes = Enumerable.Range(0, 150000).Select(i => (byte)(i * 7)).ToArray();
            Result(client, client.Upload(bytes, dir + "/data.bin"));
            Result(client, client.Upload(Path.Combine(local, "file.txt"), dir));
            Assert.Equal(new[] { "data.bin", "file.txt", "sub/" }, Names(client, dir));
            var listed = Result(client, client.List(dir + "/data.bin")).GetList().Single();
            Assert.Equal(bytes.Length, listed.Size);
            Assert.True(listed.LastModified > DateTime.Now.AddDays(-1));

            var back = new byte[listed.Size];
            Result(client, client.Download(dir + "/data.bin", back));
            Assert.Equal(bytes, back);
            Result(client, client.Download(dir + "/file.txt", server.Dir));
            Assert.Equal("from a file", File.ReadAllText(Path.Combine(server.Dir, "file.txt")));

            Result(client, client.Rename(dir + "/file.txt", "renamed.txt"));
            Result(client, client.Move(dir + "/renamed.txt", dir + "/sub"));
            Result(client, client.Copy(dir + "/data.bin", dir + "/sub"));
            Assert.Equal(new[] { "data.bin", "renamed.txt" }, Names(client, dir + "/sub"));
            Result(client, client.Delete(dir + "/data.bin"));
            Result(client, client.Download(dir + "/sub", local));
            Assert.Equal("from a file", File.ReadAllText(Path.Combine(local, "sub", "renamed.txt")));
            Result(client, client.Delete(dir + "/sub"));
            Assert.Empty(Names(client, dir));
            Result(client, client.List(dir + "/missing"), CompletionCode.FAIL_PATH_DOES_NOT_EXIST);
            Disconnect(client);
            Assert.Equal(ConnectionState.Disconnected, client.State);
        }

        [Fact]
        public void Sftp_KeyLogin_RemembersHostKey()
        {
            string knownHosts = Path.Combine(server.Dir, "known_hosts");
            global::IxdaZo.IxdaZo.SshKnownHostsPath = knownHosts;
            int prompts = 0;
            SshServerAuthenticationCode promptCode = 0;

            var client = new SftpClient { Host = "127.0.0.1", Port = server.Port, User = SshServer.User, SshKeyPath = server.KeyPath };
            client.SshServerAuthentication += (s, code, fingerprint) =>
            {
                prompts++;
                promptCode = code;
                Assert.StartsWith("SHA256:", fingerprint);
                return SshServerAuthenticationResponse.SSH_SERVER_AUTHENTICATION_REMEMBER;
            };
            client.NeedKeyPassword += s => Secret(SshServer.KeyPassphrase);
            Assert.True(Connect(client));
            Disconnect(client);
            Assert.Equal(1, prompts);
            Assert.Equal(SshServerAuthenticationCode.SSH_SERVER_AUTHENTICATION_NOT_KNOWN, promptCode);
            Assert.Contains("[127.0.0.1]:" + server.Port, File.ReadAllText(knownHosts));

            client = new SftpClient { Host = "127.0.0.1", Port = server.Port, User = SshServer.User, SshKeyData = File.ReadAllText(server.KeyPath) };
            client.SshServerAuthentication += (s, code, fingerprint) => { prompts++; return SshServerAuthenticationResponse.SSH_SERVER_AUTHENTICATION_ABORT; };
            client.SshKeyPassword = Secret(SshServer.KeyPassphrase);
            Assert.True(Connect(client));
            Assert.Equal(1, prompts);
            Disconnect(client);
        }

        [Theory]
        [InlineData("wrong password", SshServerAuthenticationResponse.SSH_SERVER_AUTHENTICATION_ONE_TIME, CompletionCode.FAIL_PERMISSION_DENIED)]
        [InlineData(SshServer.Password, SshServerAuthenticationResponse.SSH_SERVER_AUTHENTICATION_ABORT, CompletionCode.FAIL_CERTIFICATE_UNTRUSTED)]
        public void Sftp_RefusedLogin_EndsWithDisconnected(string password, SshServerAuthenticationResponse hostKeyAnswer, CompletionCode reason)
        {
            var client = new SftpClient { Host = "127.0.0.1", Port = server.Port, User = SshServer.User };
            client.SshServerAuthentication += (s, code, fingerprint) => hostKeyAnswer;
            client.NeedPassword += s => Secret(password);
            Assert.False(Connect(client));
            Assert.Equal(reason, client.DisconnectionReason);
            Assert.Equal(ConnectionState.Disconnected, client.State);
        }

        [Fact]
        public void Scp_FileOperations_AndCommandReply()
        {
            string dir = server.RemoteDir + "/scp", local = Path.Combine(server.Dir, "scp");
            Directory.CreateDirectory(local);
            File.WriteAllText(Path.Combine(local, "a.txt"), "scp text");
            var client = new ScpClient { Host = "127.0.0.1", Port = server.Port, User = SshServer.User, Password = Secret(SshServer.Password) };
            client.SshServerAuthentication += (s, code, fingerprint) => SshServerAuthenticationResponse.SSH_SERVER_AUTHENTICATION_ONE_TIME;
            Assert.True(Connect(client));
            Assert.Equal(server.Home, client.HomeDir);

            Result(client, client.NewDir(dir));
            Result(client, client.NewDir(dir + "/sub"));
            Result(client, client.Upload(Path.Combine(local, "a.txt"), dir));
            Assert.Equal(new[] { "a.txt", "sub/" }, Names(client, dir));
            Assert.Equal(8, Result(client, client.List(dir + "/a.txt")).GetList().Single().Size);
            Result(client, client.Rename(dir + "/a.txt", "b.txt"));
            Result(client, client.Move(dir + "/b.txt", dir + "/sub"));
            Result(client, client.Copy(dir + "/sub/b.txt", dir));
            Result(client, client.Download(dir + "/b.txt", server.Dir));
            Assert.Equal("scp text", File.ReadAllText(Path.Combine(server.Dir, "b.txt")));
            Result(client, client.Delete(dir + "/b.txt"));
            Assert.Equal(new[] { "sub/" }, Names(client, dir));

            var reply = (ScpResult)Result(client, client.Execute("echo hello; ls " + dir + "/sub"));
            Assert.Equal("hello\nb.txt\n", reply.Reply);
            Disconnect(client);
        }
    }
}
