using System;
using System.IO;
using System.Threading;
using Android.Views;
using Com.Valsalin.Valsalincore.Application;
using Com.Valsalin.Valsalincore.Domain;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.IxdaZo.ClientBuilders;
using IxdaZo;
using IxdaZo.Classes;
using Services.Android.IxdaZo.ClientBuilders;

namespace Daldevel.RemoteDesktopManager.Start
{
    /// <summary>
    /// The session screens of the console: an entry whose kind has its session library in the build is opened through
    /// that library with the prepared entry's host, port, user name and password, and what the session reports is
    /// written to the output; questions (keys, certificates) and a terminal's lines are read from the input.
    /// </summary>
    public sealed class ConsoleSessionScreen
    {
        private static int sessions;
        private readonly ConsoleUIService ui;
        private readonly TextReader input;
        private readonly TextWriter output;
        private readonly ManualResetEventSlim opened = new ManualResetEventSlim();
        private readonly ManualResetEventSlim closed = new ManualResetEventSlim();
        private string host;
        private int port;

        public ConsoleSessionScreen(ConsoleUIService ui, TextReader input, TextWriter output)
        {
            this.ui = ui;
            this.input = input;
            this.output = output;
        }

        /// <summary>
        /// Opens the session of the prepared entry when its kind has a session library here; other kinds get none.
        /// </summary>
        public void Open(Connection connection)
        {
            var types = Kernel.ConnectionTypeService;
            host = types.GetHost(connection);
            port = types.GetHostPort(connection);
            string user = types.GetHostUserName(connection);
            string password = types.GetHostPassword(connection) ?? string.Empty;
            switch (connection.ConnectionType)
            {
                case ConnectionType.RDPConfigured:
                    var session = new SessionState(Interlocked.Increment(ref sessions), new BookmarkBase { Hostname = host, Port = port, Username = user, Password = password });
                    session.SettingsChanged += (s, e) => output.WriteLine("RDP settings: {0}x{1}, {2} bits", e.P0, e.P1, e.P2);
                    session.ConnectionFailure += (s, e) => output.WriteLine("RDP connection failed: {0}", e.P0);
                    session.VerifiyCertificate += (s, e) => e.Handled = Accept("the certificate " + e.P1 + " (" + e.P3 + ")");
                    session.GraphicsResize += (s, e) => output.WriteLine("RDP desktop: {0}x{1}, {2} bits", e.P0, e.P1, e.P2);
                    session.GraphicsUpdate += (s, e) => output.WriteLine("RDP update: {0},{1} {2}x{3}", e.P0, e.P1, e.P2, e.P3);
                    session.Connect();
                    break;
                case ConnectionType.SSHShell:
                    var ssh = new SshTerminal(new Android.Content.Context()) { Host = host, Port = port, User = user, Password = password.FromString() };
                    ssh.SshServerAuthentication += (s, code, fingerprint) => Accept("the key " + fingerprint) ? SshServerAuthenticationResponse.ACCEPTED : SshServerAuthenticationResponse.DENIED;
                    ssh.Connected += (s, e) => opened.Set();
                    ssh.Disconnected += (s, e) => closed.Set();
                    Terminal(ssh, ssh.Connect, ssh.Disconnect);
                    break;
                case ConnectionType.Telnet:
                    var telnet = new TelnetTerminal(new Android.Content.Context()) { Host = host, Port = port, User = user, Password = password.FromString() };
                    telnet.Connected += (s, e) => opened.Set();
                    telnet.Disconnected += (s, e) => closed.Set();
                    Terminal(telnet, telnet.Connect, telnet.Disconnect);
                    break;
                case ConnectionType.SFTP:
                    Files(new SftpClientBuilder(connection) { Hostname = host, Port = port, Username = user, Password = password }.ProtocolConnection(), connection.Ftp.Directory);
                    break;
                case ConnectionType.FtpStfp:
                case ConnectionType.FtpNative:
                    Files(new FtpNativeClientBuilder(connection.Ftp) { Hostname = host, Port = port, Username = user, Password = password }.ProtocolConnection(), connection.Ftp.Directory);
                    break;
                case ConnectionType.Scp:
                    Files(new ScpClient { Host = host, Port = port, User = user, Password = password.FromString() }, connection.Ftp.Directory);
                    break;
                case ConnectionType.Tftp:
                    Files(new TFTPNativeClientBuilder(connection) { Host = host, Port = port }.ProtocolConnection(), null);
                    break;
                case ConnectionType.Wayk:
                    new ConsoleWaykScreen(new global::WaykSharee.WaykShareeSettings { Hostname = types.GetHostWithPort(connection), Password = password, Language = System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName }, output).Open();
                    break;
            }
        }

        private bool Accept(string what)
        {
            return ui.ShowConfirmationMessage(string.Format("Accept {0} of {1}?", what, host), false);
        }

        /// <summary>
        /// Shows the terminal, connects it, then sends it each line of the input and writes its new screen lines, until
        /// the input ends or the session closes.
        /// </summary>
        private void Terminal(VT100Terminal view, Func<bool> connect, Action disconnect)
        {
            view.OnResume();
            view.Layout(0, 0, 800, 480);
            if (!connect())
            {
                output.WriteLine("Not connected: {0}", view.DisconnectionReason);
                return;
            }

            WaitHandle.WaitAny(new[] { opened.WaitHandle, closed.WaitHandle });
            int written = 0;
            for (string line = string.Empty; line != null && !closed.IsSet;)
            {
                written = WriteScreen(view, written, false);
                if ((line = input.ReadLine()) != null)
                {
                    view.Send(line);
                    view.OnKeyDown(Keycode.Enter, new KeyEvent(KeyEventActions.Down, Keycode.Enter));
                }
            }

            disconnect();
            closed.Wait(10000);
            WriteScreen(view, written, true);
            output.WriteLine("Closed: {0}", view.DisconnectionReason);
        }

        /// <summary>
        /// Waits until the screen stays the same for a second (or the session closes), then writes its lines from the
        /// first not yet written up to the cursor's line (that one too when all); returns the number of lines written.
        /// </summary>
        private int WriteScreen(VT100Terminal view, int written, bool all)
        {
            string text = ScreenText(view), last = null;
            for (int i = 0; i < 20 && text != last && !closed.Wait(1000); i++)
            {
                last = text;
                text = ScreenText(view);
            }

            string[] lines = text.Split('\n');
            int end = Array.FindLastIndex(lines, l => l.Trim().Length > 0) + (all ? 1 : 0);
            for (; written < end; written++)
            {
                output.WriteLine(lines[written].TrimEnd());
            }

            return written;
        }

        // The view's text, read on the host's UI thread that draws it.
        private static string ScreenText(VT100Terminal view)
        {
            string text = null;
            using (var read = new ManualResetEventSlim())
            {
                view.Post(() => { text = view.EditableText.ToString(); read.Set(); });
                read.Wait();
            }

            return text;
        }

        /// <summary>
        /// Connects the file-transfer session and lists its folder (the home folder when the entry names none).
        /// </summary>
        private void Files(IIxdaZoClient client, string folder)
        {
            client.Connected += (s, e) => opened.Set();
            client.Disconnected += (s, e) => closed.Set();
            client.SshServerAuthentication += (s, code, fingerprint) => Accept("the key " + fingerprint) ? SshServerAuthenticationResponse.SSH_SERVER_AUTHENTICATION_ONE_TIME : SshServerAuthenticationResponse.SSH_SERVER_AUTHENTICATION_ABORT;
            client.SslCertificateVerify += (s, code, certificate) => Accept("the certificate " + certificate.Subject) ? SslCertificateVerifyResponse.SSL_CERTIFICATE_ONE_TIME : SslCertificateVerifyResponse.SSL_CERTIFICATE_ABORT;
            CompletionCode result = client.Connect();
            if (result == CompletionCode.SUCCESS)
            {
                WaitHandle.WaitAny(new[] { opened.WaitHandle, closed.WaitHandle });
            }

            if (!opened.IsSet)
            {
                output.WriteLine("Not connected: {0}", result == CompletionCode.SUCCESS ? client.DisconnectionReason : result);
                return;
            }

            folder = string.IsNullOrEmpty(folder) ? client.HomeDir : folder;
            output.WriteLine("Connected to {0}:{1}, folder {2}", client.Host, client.Port, folder);
            if (!(client is TftpClient))
            {
                IntPtr transfer = client.List(folder);
                for (ITransferProgress progress; (progress = client.PeekTransferProgress(transfer)) != null && !progress.Completed;)
                {
                    Thread.Sleep(200);
                }

                IIxdaZoResult list = client.GetCompletedTransfer(transfer);
                output.WriteLine("List: {0}", list?.Result ?? CompletionCode.FAIL);
                foreach (var item in list?.Result == CompletionCode.SUCCESS ? list.GetList() : new IIxdaZoResultListItem[0])
                {
                    output.WriteLine("  {0}{1}", item.Name, item.IsDirectory ? "/" : "  " + item.Size);
                }
            }

            client.Disconnect();
            closed.Wait(10000);
        }
    }
}
