using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Start;
using Xunit;

namespace RemoteDesktopManager.Tests
{
    [Collection("ConnectionManager")]
    public class FileDataSourceTests : IClassFixture<SshServer>, IClassFixture<FileServers>
    {
        readonly SshServer sshServer;
        readonly FileServers servers;
        StringWriter uiOutput;

        public FileDataSourceTests(SshServer sshServer, FileServers servers)
        {
            CoreServices.Initialize();
            this.sshServer = sshServer;
            this.servers = servers;
            global::IxdaZo.IxdaZo.SshKnownHostsPath = null;
            Environment.SetEnvironmentVariable("RDM_INTERNET_CHECK_URL", InternetCheckUrl);
        }

        /// <summary>
        /// The internet check's address: a loopback listener that answers every request with 204.
        /// </summary>
        static readonly string InternetCheckUrl = AnswerNoContent();

        static string AnswerNoContent()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    using (var client = listener.AcceptTcpClient())
                    {
                        var stream = client.GetStream();
                        stream.Read(new byte[4096], 0, 4096);
                        var answer = Encoding.ASCII.GetBytes("HTTP/1.1 204 No Content\r\nConnection: close\r\n\r\n");
                        stream.Write(answer, 0, answer.Length);
                    }
                }
            }) { IsBackground = true }.Start();
            return "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/generate_204";
        }

        /// <summary>
        /// The console user interface answering each question with the given line (the same line every time).
        /// </summary>
        void Answer(string line)
        {
            uiOutput = new StringWriter();
            var input = string.Concat(Enumerable.Repeat(line + "\n", 50));
            ServiceContainer.Register(typeof(IUIService), new ConsoleUIService(new StringReader(input), uiOutput));
            ServiceContainer.Register(typeof(IApplicationService), new SQLiteTests.Application());
        }

        static void Select(BaseConnectionDataSource ds)
        {
            OptionManager.Options.DataSourceList.Clear();
            OptionManager.Options.DataSourceList.Add(ds);
            ConnectionManager.DataSource = ds;
            Assert.True(ConnectionManager.RefreshConnections());
            Assert.Same(ds, ConnectionManager.DataSource);
        }

        /// <summary>
        /// Saves three entries (one changed, one deleted) through ConnectionManager, then loads them in a new data
        /// source made by <paramref name="create"/> and checks that they are the same.
        /// </summary>
        static void RoundTrip(Func<BaseConnectionDataSource> create)
        {
            var ds = create();
            Select(ds);
            var rdp = ConnectionManager.CreateConnectionInstance(ConnectionType.RDPConfigured);
            rdp.Name = "Server";
            rdp.Host = "10.0.0.1";
            ConnectionManager.AddConnection(ds, rdp);
            var ssh = ConnectionManager.CreateConnectionInstance(ConnectionType.SSH);
            ssh.Name = "Router";
            ConnectionManager.AddConnection(ds, ssh);
            var note = ConnectionManager.CreateConnectionInstance(ConnectionType.DataEntry);
            note.Name = "Wifi";
            ConnectionManager.AddConnection(ds, note);
            rdp.Host = "10.0.0.3";
            ConnectionManager.SaveConnection(ds, rdp);
            Assert.True(ConnectionManager.DeleteConnection(ds, note));
            // a second folder leaves the first one in the file
            foreach (var name in new[] { "Lab", "Office" })
            {
                var group = ConnectionManager.CreateGroupConnection(name);
                group.Name = name;
                ConnectionManager.AddConnection(ds, group);
            }

            Select(create());
            Assert.True(ConnectionManager.RefreshConnections());
            Assert.Equal(new[] { "Lab", "Office", "Router", "Server" }, ConnectionManager.Connections.Select(c => c.Name).OrderBy(n => n));
            Assert.Equal("10.0.0.3", ConnectionManager.FindConnection(rdp.ID).Host);
        }

        SFTPConnectionDataSource Sftp(string password)
        {
            var ds = new SFTPConnectionDataSource { ID = Guid.NewGuid(), Name = "SFTP", Filename = sshServer.RemoteDir + "/vault.rdm" };
            ds.FtpConnection.Host = "127.0.0.1";
            ds.FtpConnection.Port = sshServer.Port;
            ds.FtpConnection.UserName = SshServer.User;
            ds.FtpConnection.Password = password;
            return ds;
        }

        [Fact]
        public void SftpDataSourceKeepsEntriesOnTheServer()
        {
            Answer("Yes");
            RoundTrip(() => Sftp(SshServer.Password));
            Assert.Contains("Router", File.ReadAllText(sshServer.RemoteDir + "/vault.rdm"));
        }

        [Fact]
        public void SftpDataSourceRefusesAWrongPasswordOrHostKey()
        {
            Answer("Yes");
            Assert.False(Sftp("wrong").Initialize());
            Answer("No");
            var rejected = Sftp(SshServer.Password);
            rejected.Initialize();
            Assert.Throws<Android.Accounts.NetworkErrorException>(() => rejected.GetConnections());
            Assert.Matches(@"SHA256:[A-Za-z0-9+/]{43}.* \[Cancel/No/Yes\]", uiOutput.ToString());
        }

        [Fact]
        public void S3DataSourceKeepsEntriesInTheBucket()
        {
            using (var s3 = new S3Server())
            {
                Answer("y");
                RoundTrip(() => s3.DataSource("vault"));
            }
        }

        [Fact]
        public void S3DataSourceReportsAWrongBucket()
        {
            using (var s3 = new S3Server())
            {
                Answer("y");
                var entry = new Connection { ID = Guid.NewGuid(), Name = "Server" };
                Assert.False(s3.DataSource("missing").SaveConnection(entry));
                Assert.Contains("bucket not found", uiOutput.ToString());
            }
        }

        static FtpConnectionDataSource Ftp(int port, string password)
        {
            var ds = new FtpConnectionDataSource { ID = Guid.NewGuid(), Name = "FTP", Filename = "/vault.rdm" };
            ds.FtpConnection.Host = "127.0.0.1";
            ds.FtpConnection.Port = port;
            ds.FtpConnection.UserName = FileServers.User;
            ds.FtpConnection.Password = password;
            return ds;
        }

        [Fact]
        public void FtpDataSourceKeepsEntriesOnTheServer()
        {
            Answer("y");
            RoundTrip(() => Ftp(servers.FtpPort, FileServers.Password));
            Assert.Contains("Router", File.ReadAllText(Path.Combine(servers.FtpRoot, "vault.rdm")));
            var ds = Ftp(servers.FtpPort, FileServers.Password);
            Assert.True(ds.Initialize());
            Assert.NotEmpty(ds.GetConnections());
            Assert.False(ds.NeedsAutoRefresh);
            File.SetLastWriteTimeUtc(Path.Combine(servers.FtpRoot, "vault.rdm"), DateTime.UtcNow.AddMinutes(5));
            Assert.True(ds.NeedsAutoRefresh);
        }

        [Fact]
        public void FtpDataSourceRefusesAWrongPasswordOrAClosedPort()
        {
            Answer("y");
            Assert.Throws<Android.Accounts.NetworkErrorException>(() => Ftp(servers.FtpPort, "wrong").Initialize());
            Assert.False(Ftp(ClosedPort(), FileServers.Password).Initialize());
        }

        static WebDavConnectionDataSource WebDav(int port, string password)
        {
            return new WebDavConnectionDataSource { ID = Guid.NewGuid(), Name = "WebDAV", Host = "127.0.0.1", Port = port, Username = FileServers.User, Password = password, Directory = "dav", FileName = "vault.rdm" };
        }

        [Fact]
        public void WebDavDataSourceKeepsEntriesOnTheServer()
        {
            Answer("y");
            RoundTrip(() => WebDav(servers.DavPort, FileServers.Password));
            Assert.Contains("Router", File.ReadAllText(Path.Combine(servers.DavRoot, "vault.rdm")));
            Assert.False(WebDav(servers.DavPort, "wrong").Initialize());
            Assert.Contains(global::IxdaZo.CompletionCode.FAIL_PERMISSION_DENIED.ToString(), uiOutput.ToString());
        }

        static int ClosedPort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        static string TempFolder(string variable)
        {
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "rdm-" + Guid.NewGuid().ToString("N"))).FullName;
            Environment.SetEnvironmentVariable(variable, folder);
            return folder;
        }

        [Fact]
        public void DropBoxDataSourceKeepsEntriesInTheAccount()
        {
            var root = TempFolder("RDM_DROPBOX_ROOT");
            Answer("token");
            RoundTrip(() => new DropBoxConnectionDataSource { ID = Guid.NewGuid(), Name = "Dropbox", Directory = "vaults", FileName = "vault.rdm", UserToken = "token" });
            Assert.Contains("Router", File.ReadAllText(Path.Combine(root, "vaults", "vault.rdm")));
        }

        [Fact]
        public void DropBoxDataSourceAsksForAMissingTokenAndStopsWithoutOne()
        {
            TempFolder("RDM_DROPBOX_ROOT");
            Answer(string.Empty);
            Assert.Throws<UserCancelConnectionException>(() => new DropBoxConnectionDataSource { ID = Guid.NewGuid(), FileName = "vault.rdm" }.GetConnections());
            Answer("new-token");
            var ds = new DropBoxConnectionDataSource { ID = Guid.NewGuid(), FileName = "vault.rdm" };
            Assert.Empty(ds.GetConnections());
            Assert.Equal("new-token", ds.UserToken);
            Assert.Contains("Dropbox access token", uiOutput.ToString());
        }

        static GoogleDriveConnectionDataSource GoogleDrive(string refreshToken)
        {
            var ds = new GoogleDriveConnectionDataSource { ID = Guid.NewGuid(), Name = "Google Drive", FileName = "vault.rdm" };
            ds.GoogleDriveConnection.RefreshToken = refreshToken;
            return ds;
        }

        [Fact]
        public void GoogleDriveDataSourceKeepsEntriesInTheDrive()
        {
            var root = TempFolder("IXDAZO_GOOGLEDRIVE_ROOT");
            Answer("y");
            RoundTrip(() => GoogleDrive("refresh-token"));
            Assert.Contains("Router", File.ReadAllText(Path.Combine(root, "vault.rdm")));
            Assert.False(GoogleDrive(string.Empty).Initialize());
            Assert.Contains(global::IxdaZo.CompletionCode.FAIL_PERMISSION_DENIED.ToString(), uiOutput.ToString());
        }

        [Fact]
        public void AddOnDataSourceKeepsEntriesInTheAddOn()
        {
            var addOn = new MemoryDataSourceAddOn();
            DataSourceTypeManager.RegisterAddOn(addOn, true);
            Answer("y");
            RoundTrip(() => new AddOnConnectionDataSource { ID = Guid.NewGuid(), Name = "Add-on", AddOnID = addOn.AddOnID, Properties = "store" });
            PackDataSourceManager.ShowPackDataSource();
            Assert.Contains("Pack data source: Add-on, 4 entries", uiOutput.ToString());
        }

        [Fact]
        public void FileServicePlacesOfflineFilesPerDataSourceAndRepository()
        {
            var files = new FileService();
            var ds = new DropBoxConnectionDataSource { ID = Guid.NewGuid() };
            var folder = Path.Combine(files.LocalApplicationDirectory, ds.ID.ToString().ToUpper());
            Assert.Equal(Path.Combine(folder, "offline.db"), files.GetOfflineFileName(ds));
            ds.RepositoryID = "A1B2";
            Assert.Equal(Path.Combine(folder, "a1b2.db"), files.GetOfflineFileName(ds));
            Assert.True(Directory.Exists(folder));
            Assert.Equal("vault.rdm", files.GetFileName(Path.Combine(folder, "vault.rdm")));
        }

        [Fact]
        public void FileExplorerListsVisibleFilesAndReportsAMissingFolder()
        {
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "rdm-explorer-" + Guid.NewGuid().ToString("N"))).FullName;
            File.WriteAllText(Path.Combine(folder, "vault.rdm"), "<ArrayOfConnection />");
            Directory.CreateDirectory(Path.Combine(folder, "backups"));
            var hidden = new FileInfo(Path.Combine(folder, ".hidden"));
            File.WriteAllText(hidden.FullName, string.Empty);
            hidden.Attributes |= FileAttributes.Hidden;

            var listed = FileExplorer.GetFilesList(folder);
            Assert.Equal(new[] { "backups", "vault.rdm" }, listed.Select(f => f.Name).OrderBy(n => n));
            Assert.True(FileExplorer.IsDirectory(listed.Single(f => f.Name == "backups")));
            Assert.True(FileExplorer.IsFile(listed.Single(f => f.Name == "vault.rdm")));
            Assert.Null(FileExplorer.GetFilesList(Path.Combine(folder, "missing")));
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// An add-on data source that keeps each store's entries (serialized) in memory, the store named by the data
        /// source's properties.
        /// </summary>
        sealed class MemoryDataSourceAddOn : global::RemoteDesktopManager.AddOn.ISessionDataSourceAddOn
        {
            public readonly System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<Guid, string>> Stores = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<Guid, string>>();

            public Guid AddOnID { get; } = Guid.NewGuid();

            public string Name => "Memory";

            public Core.Graphics.IImage LargeImage => null;

            public Core.Graphics.IImage SmallImage => null;

            public global::RemoteDesktopManager.AddOn.ISessionDataSource CreateDataSource(Guid dataSourceID, string properties)
            {
                if (!Stores.ContainsKey(properties))
                {
                    Stores[properties] = new System.Collections.Generic.Dictionary<Guid, string>();
                }

                return new Store(Stores[properties]);
            }

            sealed class Store : global::RemoteDesktopManager.AddOn.ISessionDataSource
            {
                readonly System.Collections.Generic.Dictionary<Guid, string> entries;

                public Store(System.Collections.Generic.Dictionary<Guid, string> entries)
                {
                    this.entries = entries;
                }

                public bool IsReadOnly => false;

                public bool DeleteConnection(Guid connectionID) => entries.Remove(connectionID);

                public string[] GetConnections() => entries.Values.ToArray();

                public bool? SaveConnection(Guid connectionID, string connectionData)
                {
                    entries[connectionID] = connectionData;
                    return true;
                }
            }
        }

        [Fact]
        public void ExportedDataSourcesImportWithTheirSettings()
        {
            var sources = new BaseConnectionDataSource[]
            {
                Ftp(21, "ftp-pw"),
                WebDav(80, "dav-pw"),
                Sftp("sftp-pw"),
                new DropBoxConnectionDataSource { ID = Guid.NewGuid(), Name = "Dropbox", FileName = "vault.rdm", UserToken = "token" },
                GoogleDrive("refresh-token"),
                new AddOnConnectionDataSource { ID = Guid.NewGuid(), Name = "Add-on", Properties = "store" },
            };
            var file = Path.Combine(Path.GetTempPath(), "rdm-export-" + Guid.NewGuid().ToString("N") + ".xml");
            var exporter = new Client.Model.DataSourceExporter();
            foreach (var source in sources)
            {
                exporter.DataSourceList.Add(source);
            }

            SerializationManager.SaveObjectToFile(file, exporter);
            var imported = ((Client.Model.DataSourceExporter)SerializationManager.LoadObjectFromFile(file, typeof(Client.Model.DataSourceExporter))).DataSources;
            File.Delete(file);

            Assert.Equal(sources.Select(s => s.GetType()), imported.Select(s => s.GetType()));
            Assert.Equal(sources.Select(s => s.ID), imported.Select(s => s.ID));
            Assert.Equal("ftp-pw", ((FtpConnectionDataSource)imported[0]).FtpConnection.Password);
            Assert.Equal("dav-pw", ((WebDavConnectionDataSource)imported[1]).Password);
            Assert.Equal("token", ((DropBoxConnectionDataSource)imported[3]).UserToken);
            Assert.Equal("refresh-token", ((GoogleDriveConnectionDataSource)imported[4]).GoogleDriveConnection.RefreshToken);
            Assert.Equal("store", ((AddOnConnectionDataSource)imported[5]).Properties);
        }

        /// <summary>
        /// moto's S3 server (Python package moto[server], installed by .ci/run) on a free loopback port, with one
        /// bucket "vault"; it keeps the objects in memory and takes any key pair.
        /// </summary>
        sealed class S3Server : IDisposable
        {
            readonly Process process;

            public S3Server()
            {
                var listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                Port = ((IPEndPoint)listener.LocalEndpoint).Port;
                listener.Stop();

                process = Process.Start(new ProcessStartInfo("moto_server", $"-H 127.0.0.1 -p {Port}")
                {
                    UseShellExecute = false,
                    RedirectStandardError = true,
                });
                process.ErrorDataReceived += (s, e) => { };
                process.BeginErrorReadLine();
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
                    catch (SocketException) when (i < 100 && !process.HasExited)
                    {
                        Thread.Sleep(100);
                    }
                }

                Url = "http://127.0.0.1:" + Port;
                new WebClient().UploadString(Url + "/vault", "PUT", string.Empty);
                Environment.SetEnvironmentVariable("RDM_S3_SERVICE_URL", Url);
            }

            public string Url { get; }

            public int Port { get; }

            public S3ConnectionDataSource DataSource(string bucket)
            {
                return new S3ConnectionDataSource { ID = Guid.NewGuid(), Name = "S3", AccessKeyId = "key", SecretAccessKey = "secret", BucketName = bucket, KeyName = "vault.rdm" };
            }

            public void Dispose()
            {
                if (!process.HasExited)
                {
                    process.Kill();
                    process.WaitForExit();
                }

            }
        }
    }
}
