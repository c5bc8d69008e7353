using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace RemoteDesktopManager.Tests
{
    /// <summary>
    /// Debian's MariaDB server (mariadbd) in a data folder under the temp folder, on a free loopback port, with an
    /// account that may create databases and users. Stopped and removed when disposed.
    /// </summary>
    public sealed class MariaDbServer : IDisposable
    {
        public const string User = "rdmtest";
        public const string Password = "Rdm-test-pw1";

        readonly Process server;

        public MariaDbServer()
        {
            Dir = Path.Combine(Path.GetTempPath(), "rdm-mariadb-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Dir);
            var asUser = Environment.UserName == "root" ? " --user=root" : string.Empty;
            Run("/usr/bin/mariadb-install-db", "--no-defaults --auth-root-authentication-method=socket --skip-test-db --datadir=" + Dir + "/data" + asUser);

            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            File.WriteAllText(Dir + "/init.sql", string.Format(
                "CREATE USER IF NOT EXISTS '{0}'@'%' IDENTIFIED BY '{1}';\nGRANT ALL PRIVILEGES ON *.* TO '{0}'@'%' WITH GRANT OPTION;\n",
                User, Password));
            server = Process.Start(new ProcessStartInfo("/usr/sbin/mariadbd",
                "--no-defaults --datadir=" + Dir + "/data --socket=" + Dir + "/mysqld.sock --pid-file=" + Dir + "/mysqld.pid" +
                " --port=" + Port + " --bind-address=127.0.0.1 --skip-name-resolve --init-file=" + Dir + "/init.sql" + asUser)
            {
                UseShellExecute = false,
                RedirectStandardError = true,
            });
            server.ErrorDataReceived += (s, e) => { };
            server.BeginErrorReadLine();

            for (int i = 0; ; i++)
            {
                try
                {
                    using (var connection = new MySql.Data.MySqlClient.MySqlConnection(ConnectionString(null)))
                    {
                        connection.Open();
                        break;
                    }
                }
                catch (Exception) when (i < 300 && !server.HasExited)
                {
                    Thread.Sleep(100);
                }
            }
        }

        public string Dir { get; }

        public int Port { get; }

        public string ConnectionString(string database, string user = User, string password = Password)
        {
            return "Server=127.0.0.1;Port=" + Port + ";User Id=" + user + ";Password=" + password + ";SslMode=None;Pooling=false" +
                (database == null ? string.Empty : ";Database=" + database);
        }

        static void Run(string file, string arguments)
        {
            using (var process = Process.Start(new ProcessStartInfo(file, arguments) { UseShellExecute = false, RedirectStandardOutput = true }))
            {
                process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                {
                    throw new InvalidOperationException(file + " failed with " + process.ExitCode);
                }
            }
        }

        public void Dispose()
        {
            if (!server.HasExited)
            {
                server.Kill();
                server.WaitForExit(10000);
            }

            server.Dispose();
            try
            {
                Directory.Delete(Dir, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
