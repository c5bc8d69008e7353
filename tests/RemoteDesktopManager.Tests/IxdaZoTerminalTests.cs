using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Android.Content;
using Android.OS;
using Android.Views;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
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

                IntPtr typed = IxdaZoHelper.NativeUtf8FromString("echo abXc");
                TerminalNativeAPI.Send(s.Terminal, typed, -1, 0, 0, 0);
                IxdaZoHelper.FreeNativeUtf8(typed);
                TerminalNativeAPI.Send(s.Terminal, IntPtr.Zero, 0, 0, 0, (int)TerminalKeys.TERMINAL_KEY_LEFT);
                TerminalNativeAPI.Send(s.Terminal, IntPtr.Zero, 0, 0, 0, (int)TerminalKeys.TERMINAL_KEY_BACKSPACE);
                TerminalNativeAPI.Send(s.Terminal, IntPtr.Zero, 0, 0, 0, (int)TerminalKeys.TERMINAL_KEY_ENTER);
                s.WaitForLine("abc");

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

        /// <summary>Waits until the view's text has a line that <paramref name="match"/> accepts.</summary>
        static void WaitForViewLine(VT100Terminal view, Predicate<string> match)
        {
            for (int i = 0; i < 300; i++)
            {
                if (Array.Exists(view.EditableText.ToString().Split('\n'), l => match(l.TrimEnd())))
                {
                    return;
                }

                Thread.Sleep(50);
            }

            throw new TimeoutException("not found in the view's text:\n" + view.EditableText);
        }

        /// <summary>Types a command into a view as the keyboard does: the text, then the Enter key.</summary>
        static void Type(VT100Terminal view, string command)
        {
            view.Send(command);
            view.OnKeyDown(Keycode.Enter, new KeyEvent(KeyEventActions.Down, Keycode.Enter));
        }

        static T Shown<T>(T view) where T : VT100Terminal
        {
            view.OnResume();
            view.Layout(0, 0, 800, 480);
            return view;
        }

        [Fact]
        public void SshTerminalViewRunsCommandAndRestoresItsState()
        {
            var context = new Context();
            var view = Shown(new SshTerminal(context) { Host = "127.0.0.1", Port = ssh.Port, User = SshServer.User, Password = Secret(SshServer.Password), BackscrollMax = 500 });
            var connected = new ManualResetEventSlim();
            view.Connected += (sender, e) => connected.Set();
            view.SshServerAuthentication += (sender, code, fingerprint) => SshServerAuthenticationResponse.ACCEPTED;
            Assert.True(view.Connect());
            Assert.True(connected.Wait(20000));
            Type(view, "echo hi");
            WaitForViewLine(view, l => l == "hi");

            var bundle = new Bundle();
            view.SaveState(bundle);
            var restored = Shown(new SshTerminal(context));
            restored.RestoreState(bundle);
            Assert.Equal(VT100Terminal.ConnectionState.Connected, restored.State);
            Assert.Equal(500, restored.BackscrollMax);
            Assert.Equal(SshServer.User, restored.User);
            restored.OnResume();
            WaitForViewLine(restored, l => l == "hi");
            Type(restored, "stty size");
            WaitForViewLine(restored, l => l == "40 115");

            var disconnected = new ManualResetEventSlim();
            restored.Disconnected += (sender, e) => disconnected.Set();
            restored.Disconnect();
            Assert.True(disconnected.Wait(10000));
            Assert.Equal(VT100Terminal.ConnectionState.Disconnected, restored.State);
        }

        [Fact]
        public void TelnetTerminalViewLogsInThroughPromptsAndRunsCommand()
        {
            var context = new Context();
            var view = Shown(new TelnetTerminal(context) { Host = "127.0.0.1", Port = telnet.Port, User = SshServer.User, Password = Secret(SshServer.Password) });
            Assert.True(view.Connect());
            WaitForViewLine(view, l => l.EndsWith("$"));
            Type(view, "echo tel-$((6*7))");
            WaitForViewLine(view, l => l == "tel-42");

            var bundle = new Bundle();
            view.SaveState(bundle);
            var restored = Shown(new TelnetTerminal(context));
            restored.RestoreState(bundle);
            Assert.Equal(VT100Terminal.ConnectionState.Connected, restored.State);
            restored.OnResume();
            WaitForViewLine(restored, l => l == "tel-42");

            var disconnected = new ManualResetEventSlim();
            restored.Disconnected += (sender, e) => disconnected.Set();
            restored.Disconnect();
            Assert.True(disconnected.Wait(10000));
        }

        [Fact]
        public void RefusedTerminalConnectionsEndDisconnectedWithTheReason()
        {
            var context = new Context();
            var ssh = Shown(new SshTerminal(context) { Host = "127.0.0.1", Port = this.ssh.Port, User = SshServer.User, Password = Secret("wrong password") });
            ssh.SshServerAuthentication += (sender, code, fingerprint) => SshServerAuthenticationResponse.ACCEPTED;
            var closed = new TcpListener(IPAddress.Loopback, 0);
            closed.Start();
            int closedPort = ((IPEndPoint)closed.LocalEndpoint).Port;
            closed.Stop();
            var telnet = Shown(new TelnetTerminal(context) { Host = "127.0.0.1", Port = closedPort });
            foreach (VT100Terminal view in new VT100Terminal[] { ssh, telnet })
            {
                var disconnected = new ManualResetEventSlim();
                if (view is SshTerminal s)
                {
                    s.Disconnected += (sender, e) => disconnected.Set();
                    Assert.True(s.Connect());
                }
                else
                {
                    ((TelnetTerminal)view).Disconnected += (sender, e) => disconnected.Set();
                    Assert.True(((TelnetTerminal)view).Connect());
                }

                Assert.True(disconnected.Wait(20000));
                Assert.Equal(VT100Terminal.ConnectionState.Disconnected, view.State);
            }

            Assert.Equal(CompletionCode.FAIL_PERMISSION_DENIED, ssh.DisconnectionReason);
            Assert.Equal(CompletionCode.FAIL_CONNECTION_REFUSED, telnet.DisconnectionReason);
        }

        // Opening a terminal entry from the console start: the input's lines (after the answer to the SSH key
        // question) are typed into the terminal, whose screen lines are written to the console.
        [Theory]
        [InlineData(ConnectionType.SSHShell, "y\n")]
        [InlineData(ConnectionType.Telnet, "")]
        public void OpeningATerminalEntryRunsTheInputInItsTerminal(ConnectionType type, string answers)
        {
            var entry = new Daldevel.RemoteDesktopManager.Business.Connection { Name = "Shell", ConnectionType = type, Host = "127.0.0.1", HostPort = type == ConnectionType.Telnet ? telnet.Port : ssh.Port, HostUserName = SshServer.User, HostPassword = SshServer.Password };

            var lines = StartTests.Open(entry, answers + "echo open-$((6*7))\n").Split('\n').Select(l => l.TrimEnd()).ToList();

            int typed = lines.FindIndex(l => l.EndsWith("$ echo open-$((6*7))"));
            Assert.True(typed >= 0, string.Join("\n", lines));
            Assert.Equal("open-42", lines[typed + 1]);
            Assert.StartsWith("Closed: ", lines.Last(l => l.Length > 0));
        }

        // An entry linked to a Zoho Vault or Sticky Password credential entry logs in with the vault account that the
        // credential entry names; with a wrong vault password the vault refuses and no account is used.
        [Theory]
        [InlineData(ConnectionType.SSHShell, "zohovault", "y\n")]
        [InlineData(ConnectionType.Telnet, "stickypassword", "")]
        public void AnEntryLinkedToAVaultCredentialEntryLogsInWithTheVaultAccount(ConnectionType type, string vendor, string answers)
        {
            System.Environment.SetEnvironmentVariable("RDM_VAULT_STORE", VaultServiceTests.Home);
            VaultServiceTests.Store(vendor, 1, 2, "passphrase", "open sesame", SshServer.User, SshServer.Password);
            var vault = Daldevel.RemoteDesktopManager.Managers.ConnectionManager.CreateConnectionInstance(ConnectionType.Credential);
            var credentials = vault.Credentials;
            credentials.CredentialType = vendor == "zohovault" ? CredentialResolverConnectionType.ZohoVaultCredentialResolver : CredentialResolverConnectionType.StickyPasswordCredentialResolver;
            credentials.ZohoVaultAccountName = credentials.StickyPasswordAccountName = "ann";
            credentials.ZohoVaultPassword = credentials.StickyPasswordPassword = "pw";
            credentials.ZohoVaultPassphrase = "open sesame";
            credentials.ZohoVaultName = credentials.StickyPasswordName = "2";
            var entry = new Daldevel.RemoteDesktopManager.Business.Connection { Name = "Shell", ConnectionType = type, Host = "127.0.0.1", HostPort = type == ConnectionType.Telnet ? telnet.Port : ssh.Port, CredentialConnectionID = vault.ID.ToString() };

            Assert.Contains("open-42", StartTests.Open(entry, answers + "echo open-$((6*7))\n", vault));

            credentials.ZohoVaultPassword = credentials.StickyPasswordPassword = "wrong";
            string refused = StartTests.Open(entry, string.Empty, vault);
            Assert.Contains("user name or password.", refused);
            Assert.DoesNotContain(SshServer.User, refused);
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
