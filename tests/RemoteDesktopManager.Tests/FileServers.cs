using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace RemoteDesktopManager.Tests
{
    /// <summary>
    /// File servers on loopback ports, each in a folder of its own: pyftpdlib (FTP, and explicit FTPS with a
    /// certificate made at start), tftpd-hpa's in.tftpd, and apache2 with mod_dav (the whole site) behind Basic authentication.
    /// </summary>
    public sealed class FileServers : IDisposable
    {
        public const string User = "filetest";
        public const string Password = "File-test-pw1";

        const string FtpScript = @"import sys
from OpenSSL import crypto
from pyftpdlib.authorizers import DummyAuthorizer
from pyftpdlib.handlers import TLS_DTPHandler, TLS_FTPHandler
from pyftpdlib.servers import FTPServer


class DTPHandler(TLS_DTPHandler):
    # accepts a data-channel handshake that starts before the transfer command, as libcurl does
    def readable(self):
        return self._ssl_accepting or super().readable()


key = crypto.PKey()
key.generate_key(crypto.TYPE_RSA, 2048)
cert = crypto.X509()
cert.get_subject().CN = '127.0.0.1'
cert.set_serial_number(1)
cert.gmtime_adj_notBefore(0)
cert.gmtime_adj_notAfter(86400)
cert.set_issuer(cert.get_subject())
cert.set_pubkey(key)
cert.sign(key, 'sha256')
with open(sys.argv[4], 'wb') as f:
    f.write(crypto.dump_privatekey(crypto.FILETYPE_PEM, key) + crypto.dump_certificate(crypto.FILETYPE_PEM, cert))
users = DummyAuthorizer()
users.add_user(sys.argv[1], sys.argv[2], sys.argv[3], perm='elradfmwMT')
TLS_FTPHandler.certfile = sys.argv[4]
TLS_FTPHandler.authorizer = users
TLS_FTPHandler.dtp_handler = DTPHandler
server = FTPServer(('127.0.0.1', 0), TLS_FTPHandler)
print(server.address[1], flush=True)
server.serve_forever()
";

        readonly Process ftp, tftp, http;

        public FileServers()
        {
            Dir = Path.Combine(Path.GetTempPath(), "ixdazo-files-" + Guid.NewGuid().ToString("N"));
            FtpRoot = Directory.CreateDirectory(Path.Combine(Dir, "ftp")).FullName;
            TftpRoot = Directory.CreateDirectory(Path.Combine(Dir, "tftp")).FullName;
            DavRoot = Directory.CreateDirectory(Path.Combine(Dir, "www", "dav")).FullName;
            Directory.CreateDirectory(Path.Combine(Dir, "lock"));
            Run("chmod", "777 " + TftpRoot);
            Run("chown", "-R www-data " + Dir + "/www " + Dir + "/lock");

            File.WriteAllText(Path.Combine(Dir, "ftp.py"), FtpScript);
            ftp = Start("/usr/bin/python3", string.Join(" ", Dir + "/ftp.py", User, Password, FtpRoot, Dir + "/ftp.pem"), true);
            var portLine = ftp.StandardOutput.ReadLineAsync();
            if (!portLine.Wait(30000) || portLine.Result == null)
            {
                throw new InvalidOperationException("pyftpdlib did not start");
            }

            FtpPort = int.Parse(portLine.Result);

            using (var probe = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                TftpPort = ((IPEndPoint)probe.Client.LocalEndPoint).Port;
            }

            tftp = Start("/usr/sbin/in.tftpd", "-L -a 127.0.0.1:" + TftpPort + " -c -s " + TftpRoot, false);
            WaitUntil(() => TftpAnswers(TftpPort), tftp);

            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            DavPort = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Run("htpasswd", "-cb " + Dir + "/htpasswd " + User + " " + Password);
            const string modules = "/usr/lib/apache2/modules/";
            File.WriteAllText(Dir + "/httpd.conf", string.Join("\n",
                "ServerName 127.0.0.1", "Listen 127.0.0.1:" + DavPort, "PidFile " + Dir + "/httpd.pid",
                "ErrorLog " + Dir + "/error.log", "User www-data", "Group www-data",
                "LoadModule mpm_event_module " + modules + "mod_mpm_event.so",
                "LoadModule authn_core_module " + modules + "mod_authn_core.so",
                "LoadModule authn_file_module " + modules + "mod_authn_file.so",
                "LoadModule authz_core_module " + modules + "mod_authz_core.so",
                "LoadModule authz_user_module " + modules + "mod_authz_user.so",
                "LoadModule auth_basic_module " + modules + "mod_auth_basic.so",
                "LoadModule dav_module " + modules + "mod_dav.so",
                "LoadModule dav_fs_module " + modules + "mod_dav_fs.so",
                "DocumentRoot " + Dir + "/www", "DavLockDB " + Dir + "/lock/davlock",
                "<Location />", "Dav On", "AuthType Basic", "AuthName dav", "AuthUserFile " + Dir + "/htpasswd",
                "Require valid-user", "</Location>", ""));
            http = Start("/usr/sbin/apache2", "-f " + Dir + "/httpd.conf -DFOREGROUND", false);
            WaitUntil(() => Listens(DavPort), http);
        }

        public string Dir { get; }

        public string FtpRoot { get; }

        public int FtpPort { get; }

        public string TftpRoot { get; }

        public int TftpPort { get; }

        public string DavRoot { get; }

        public int DavPort { get; }

        public void Dispose()
        {
            foreach (var p in new[] { ftp, tftp, http })
            {
                if (p != null && !p.HasExited)
                {
                    // SIGTERM, so that apache2 ends its worker processes too
                    Run("kill", "-TERM " + p.Id);
                    if (!p.WaitForExit(10000))
                    {
                        p.Kill();
                    }
                }
            }

            Directory.Delete(Dir, true);
        }

        static Process Start(string file, string arguments, bool readOutput)
        {
            var p = Process.Start(new ProcessStartInfo(file, arguments)
            {
                UseShellExecute = false,
                RedirectStandardOutput = readOutput,
                RedirectStandardError = true,
            });
            // drained on a thread of its own, not the thread pool's, which the app's availability check needs
            new Thread(() => p.StandardError.ReadToEnd()) { IsBackground = true }.Start();
            return p;
        }

        static void WaitUntil(Func<bool> ready, Process server)
        {
            for (int i = 0; i < 100 && !server.HasExited && !ready(); i++)
            {
                Thread.Sleep(100);
            }
        }

        static bool Listens(int port)
        {
            try
            {
                using (var client = new TcpClient())
                {
                    client.Connect(IPAddress.Loopback, port);
                }

                return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }

        /// <summary>Whether the TFTP server answers a read request (with the file or an error).</summary>
        static bool TftpAnswers(int port)
        {
            using (var client = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                var request = Encoding.ASCII.GetBytes("\0\u0001probe\0octet\0");
                client.Client.ReceiveTimeout = 300;
                client.Send(request, request.Length, new IPEndPoint(IPAddress.Loopback, port));
                try
                {
                    IPEndPoint from = null;
                    client.Receive(ref from);
                    return true;
                }
                catch (SocketException)
                {
                    return false;
                }
            }
        }

        static void Run(string file, string arguments)
        {
            using (var p = Process.Start(new ProcessStartInfo(file, arguments) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true }))
            {
                p.StandardOutput.ReadToEnd();
                p.WaitForExit();
            }
        }
    }
}
