using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using IxdaZo;
using Xunit;

namespace RemoteDesktopManager.Tests
{
    public class IxdaZoTerminalTests : IClassFixture<SshServer>, IClassFixture<TelnetServer>
    {
        readonly SshServer ssh;
        readonly TelnetServer telnet;

        public IxdaZoTerminalTests(SshServer ssh, TelnetServer telnet)
        {
            this.ssh = ssh;
            this.telnet = telnet;
            global::IxdaZo.IxdaZo.SshKnownHostsPath = null;
        }

        static SecretString Secret(string text)
        {
            var secret = new SecretString();
            foreach (char c in text)
            {
                secret.AppendChar(c);
            }

            secret.MakeReadOnly();
            return secret;
        }

        /// <summary>A client of the SshClient*/Telnet* exports as the terminal views drive them, without a view.</summary>
        sealed class Session : IDisposable
        {
            static readonly Dictionary<ushort, Session> sessions = new Dictionary<ushort, Session>();
            static readonly CallbackFromNative callback = OnCallback;
            static ushort next = 1;
            readonly ushort handle;
            readonly bool isTelnet;
            public readonly IntPtr Context, Terminal;
            public readonly ManualResetEventSlim Connected = new ManualResetEventSlim(), Disconnected = new ManualResetEventSlim();
            public Dictionary<StringId, string> Strings = new Dictionary<StringId, string>();
            public int Port;

            public Session(bool isTelnet)
            {
                this.isTelnet = isTelnet;
                lock (sessions)
                {
                    handle = next++;
                    sessions[handle] = this;
                }

                Context = isTelnet ? TelnetNativeAPI.CreateContext(handle, callback, 0) : SshNativeAPI.CreateContext(handle, callback, 0);
                Terminal = isTelnet ? TelnetNativeAPI.Terminal(Context) : SshNativeAPI.Terminal(Context);
                TerminalNativeAPI.SetSize(Terminal, 80, 24);
            }

            static long OnCallback(ushort instance, ushort method, long arg)
            {
                Session s;
                lock (sessions)
                {
                    s = sessions[instance];
                }

                switch ((MethodId)method)
                {
                    case MethodId.CALLBACK_NEED_STRING:
                        string text;
                        if (!s.Strings.TryGetValue((StringId)arg, out text))
                        {
                            return 0;
                        }

                        return (long)((StringId)arg == StringId.ID_STRING_PASSWORD ? Marshal.StringToHGlobalUni(text) : IxdaZoHelper.NativeUtf8FromString(text));
                    case MethodId.CALLBACK_RELEASE_STRING:
                        Marshal.FreeHGlobal((IntPtr)arg);
                        return 0;
                    case MethodId.CALLBACK_NEED_VALUE:
                        return (ValueId)arg == ValueId.ID_VALUE_PORT ? s.Port : 0;
                    case MethodId.CALLBACK_SSH_SERVER_AUTHENTICATION:
                        return (long)SshServerAuthenticationResponse.SSH_SERVER_AUTHENTICATION_ONE_TIME;
                    case MethodId.CALLBACK_CONNECTED:
                        s.Connected.Set();
                        return 0;
                    case MethodId.CALLBACK_DISCONNECTED:
                        s.Disconnected.Set();
                        return 0;
                }

                return 0;
            }

            public short Connect()
            {
                return isTelnet ? TelnetNativeAPI.Connect(Context) : SshNativeAPI.Connect(Context);
            }

            public void Send(string text)
            {
                IntPtr s = IxdaZoHelper.NativeUtf8FromString(text);
                TerminalNativeAPI.Send(Terminal, s, -1, 0, 0, 0);
                IxdaZoHelper.FreeNativeUtf8(s);
                TerminalNativeAPI.Send(Terminal, IntPtr.Zero, 0, 0, 0, (int)TerminalKeys.TERMINAL_KEY_ENTER);
            }

            /// <summary>Waits until a line of the text is <paramref name="line"/> (or ends with "$" for "$"); returns its index.</summary>
            public int WaitForLine(string line, List<byte[]> attributes = null)
            {
                for (int i = 0; i < 300; i++)
                {
                    var lines = Screen(Terminal, attributes);
                    int index = line == "$" ? lines.FindIndex(l => l.EndsWith("$")) : lines.IndexOf(line);
                    if (index >= 0)
                    {
                        return index;
                    }

                    Thread.Sleep(50);
                }

                throw new TimeoutException("no line '" + line + "' in:\n" + string.Join("\n", Screen(Terminal, null)));
            }

            public void Dispose()
            {
                if (!Disconnected.IsSet)
                {
                    (isTelnet ? (Func<IntPtr, IntPtr>)TelnetNativeAPI.Disconnect : SshNativeAPI.Disconnect)(Context);
                    Assert.True(Disconnected.Wait(10000));
                }

                if (isTelnet)
                {
                    TelnetNativeAPI.Release(Context);
                }
                else
                {
                    SshNativeAPI.Release(Context);
                }
            }
        }

        /// <summary>Reads the whole text of a terminal as VT100Terminal.OnNewData does.</summary>
        static List<string> Screen(IntPtr terminal, List<byte[]> attributes)
        {
            var lines = new List<string>();
            attributes?.Clear();
            TerminalNativeAPI.Lock(terminal, 1, out int head, out int index);
            byte last;
            do
            {
                last = TerminalNativeAPI.GetLine(terminal, out IntPtr text, out IntPtr attrs, out int chars, out int size);
                var bytes = new byte[size];
                Marshal.Copy(text, bytes, 0, size);
                lines.Add(Encoding.UTF8.GetString(bytes));
                if (attributes != null)
                {
                    var a = new byte[chars * 3];
                    Marshal.Copy(attrs, a, 0, a.Length);
                    attributes.Add(a);
                }
            }
            while (last == 0);
            TerminalNativeAPI.Unlock(terminal);
            return lines;
        }

        Session SshSession()
        {
            var s = new Session(false) { Port = ssh.Port };
            s.Strings[StringId.ID_STRING_HOST] = "127.0.0.1";
            s.Strings[StringId.ID_STRING_USER] = SshServer.User;
            s.Strings[StringId.ID_STRING_PASSWORD] = SshServer.Password;
            Assert.Equal(0, s.Connect());
            Assert.True(s.Connected.Wait(20000));
            return s;
        }

        [Fact]
        public void SshTerminalRunsCommandResizesAndDisconnects()
        {
            using (var s = SshSession())
            {
                s.Send("echo hi");
                s.WaitForLine("hi");

                Assert.Equal(1, TerminalNativeAPI.SetSize(s.Terminal, 100, 30));
                s.Send("stty size");
                s.WaitForLine("30 100");

                SshNativeAPI.Disconnect(s.Context);
                Assert.True(s.Disconnected.Wait(10000));
            }
        }

        [Fact]
        public void SyntaxSearchMarksWordInScreenText()
        {
            using (var s = SshSession())
            {
                var coloring = new SyntaxColoring { Context = TerminalNativeAPI.GetSyntaxColoringContext(s.Terminal) };
                coloring.Items.Add(new SyntaxColoring.Item("Alert", 9, 4, true, false, true));
                coloring.ApplyChanges();
                s.Send("echo x-$((40+2)) alert; echo alerts");
                var attributes = new List<byte[]>();
                int line = s.WaitForLine("x-42 alert", attributes);
                byte[] marked = attributes[line];
                for (int i = 0; i < "x-42 alert".Length; i++)
                {
                    bool inWord = i >= 5;
                    Assert.Equal(inWord, (marked[i * 3 + 2] & TerminalAttributeFlag.USE_SYNTAX_COLOR) != 0);
                }

                Assert.Equal(9, marked[5 * 3] >> 4);
                Assert.Equal(4, marked[5 * 3 + 1] >> 4);
                Assert.NotEqual(0, marked[5 * 3 + 2] & TerminalAttributeFlag.SYNTAX_UNDERLINE);
                line = s.WaitForLine("alerts", attributes);
                Assert.Equal(0, attributes[line][2] & TerminalAttributeFlag.USE_SYNTAX_COLOR);
            }
        }

        [Fact]
        public void TelnetLogsInThroughPromptsAndRunsCommand()
        {
            using (var s = new Session(true) { Port = telnet.Port })
            {
                s.Strings[StringId.ID_STRING_HOST] = "127.0.0.1";
                s.Strings[StringId.ID_STRING_USER] = SshServer.User;
                s.Strings[StringId.ID_STRING_PASSWORD] = SshServer.Password;
                Assert.Equal(0, s.Connect());
                Assert.True(s.Connected.Wait(10000));
                s.WaitForLine("$");
                s.Send("echo tel-$((6*7))");
                s.WaitForLine("tel-42");
            }
        }

        [Fact]
        public void ProxyTunnelForwardsLocalPortToEchoListener()
        {
            var echo = new TcpListener(IPAddress.Loopback, 0);
            echo.Start();
            var echoing = new Thread(() =>
            {
                using (var client = echo.AcceptTcpClient())
                {
                    var stream = client.GetStream();
                    var buffer = new byte[256];
                    for (int n; (n = stream.Read(buffer, 0, buffer.Length)) > 0;)
                    {
                        stream.Write(buffer, 0, n);
                    }
                }
            }) { IsBackground = true };
            echoing.Start();

            var tunnel = new ProxyTunnel
            {
                Host = "127.0.0.1",
                Port = ((IPEndPoint)echo.LocalEndpoint).Port,
                ProxyType = ProxyType.PROXY_TYPE_SSH,
                ProxyHost = "127.0.0.1",
                ProxyPort = ssh.Port,
                ProxyUser = SshServer.User,
                ProxyPassword = Secret(SshServer.Password),
            };
            var completed = new ManualResetEventSlim();
            var disconnected = new ManualResetEventSlim();
            CompletionCode result = CompletionCode.FAIL;
            tunnel.SshServerAuthentication += (sender, code, fingerprint) => SshServerAuthenticationResponse.SSH_SERVER_AUTHENTICATION_ONE_TIME;
            tunnel.Completed += (sender, code) => { result = code; completed.Set(); };
            tunnel.Disconnected += (sender, e) => disconnected.Set();
            Assert.Equal(CompletionCode.SUCCESS, tunnel.Connect());
            Assert.True(completed.Wait(20000));
            Assert.Equal(CompletionCode.SUCCESS, result);
            Assert.NotEqual(0, tunnel.LocalPort);

            using (var client = new TcpClient("127.0.0.1", tunnel.LocalPort))
            {
                var stream = client.GetStream();
                stream.ReadTimeout = 10000;
                byte[] sent = Encoding.ASCII.GetBytes("through the tunnel");
                stream.Write(sent, 0, sent.Length);
                var received = new byte[sent.Length];
                for (int n = 0; n < received.Length;)
                {
                    n += stream.Read(received, n, received.Length - n);
                }

                Assert.Equal(sent, received);
            }

            tunnel.Disconnect();
            Assert.True(disconnected.Wait(10000));
            echo.Stop();
        }
    }
}
