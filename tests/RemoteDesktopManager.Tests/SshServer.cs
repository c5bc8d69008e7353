using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace RemoteDesktopManager.Tests
{
    /// <summary>
    /// OpenSSH's sshd on a free loopback port, with a generated host key and a test user that logs in with a
    /// password or with a passphrase-protected ECDSA key. The user is a local system account created here when it
    /// is missing (the tests run as root); sshd runs as root without PAM so that it checks the password itself.
    /// </summary>
    public sealed class SshServer : IDisposable
    {
        public const string User = "ixdazotest";
        public const string Password = "Ixd-test-pw1";
        public const string KeyPassphrase = "key-phrase";

        readonly Process sshd;

        public SshServer()
        {
            Dir = Path.Combine(Path.GetTempPath(), "ixdazo-sshd-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Dir);
            Directory.CreateDirectory("/run/sshd");
            if (Run("id", "-u " + User) != 0)
            {
                Run("useradd", "-m -s /bin/bash " + User);
            }

            Run("sh", "-c \"echo '" + User + ":" + Password + "' | chpasswd\"");
            Run("ssh-keygen", "-q -t ecdsa -b 256 -N \"\" -f " + Dir + "/host_key");
            KeyPath = Dir + "/user_key";
            Run("ssh-keygen", "-q -t ecdsa -b 256 -m PEM -N " + KeyPassphrase + " -f " + KeyPath);
            File.Copy(KeyPath + ".pub", Dir + "/authorized_keys");

            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            File.WriteAllText(Dir + "/sshd_config", string.Join("\n",
                "Port " + Port, "ListenAddress 127.0.0.1", "HostKey " + Dir + "/host_key", "PidFile " + Dir + "/sshd.pid",
                "AuthorizedKeysFile " + Dir + "/authorized_keys", "StrictModes no", "UsePAM no", "PasswordAuthentication yes",
                "KbdInteractiveAuthentication no", "PubkeyAuthentication yes", "AllowUsers " + User,
                "Subsystem sftp internal-sftp", ""));
            sshd = Process.Start(new ProcessStartInfo("/usr/sbin/sshd", "-D -e -f " + Dir + "/sshd_config")
            {
                UseShellExecute = false,
                RedirectStandardError = true,
            });
            // drained on a thread of its own, not the thread pool's, which the app's availability check needs
            new Thread(() => sshd.StandardError.ReadToEnd()) { IsBackground = true }.Start();

            for (int i = 0; ; i++)
            {
                try
                {
                    using (var client = new TcpClient())
                    {
                        client.Connect(IPAddress.Loopback, Port);
                        break;
                    }
                }
                catch (SocketException) when (i < 100 && !sshd.HasExited)
                {
                    Thread.Sleep(100);
                }
            }

            Home = "/home/" + User;
            RemoteDir = Home + "/t-" + Guid.NewGuid().ToString("N");
            Run("install", "-d -o " + User + " " + RemoteDir);
        }

        public string Dir { get; }

        public string Home { get; }

        public string KeyPath { get; }

        public int Port { get; }

        /// <summary>A folder of the user's home for one test run, removed at the end.</summary>
        public string RemoteDir { get; }

        public void Dispose()
        {
            if (!sshd.HasExited)
            {
                // the sessions still open (a data source keeps its SFTP session) hold the server's output open
                Run("pkill", "-P " + sshd.Id);
                sshd.Kill();
                sshd.WaitForExit();
            }

            Directory.Delete(RemoteDir, true);
            Directory.Delete(Dir, true);
        }

        static int Run(string file, string arguments)
        {
            using (var p = Process.Start(new ProcessStartInfo(file, arguments) { UseShellExecute = false, RedirectStandardOutput = true }))
            {
                p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return p.ExitCode;
            }
        }
    }
}
