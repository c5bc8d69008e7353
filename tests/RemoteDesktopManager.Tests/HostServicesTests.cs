using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Start;
using Xunit;

namespace RemoteDesktopManager.Tests
{
    // The services and managers that reach this machine: ping, port checks, proxy, device facts, tracking, threads,
    // the start's auto-open and the native-library loader.
    [Collection("ConnectionManager")]
    public class HostServicesTests
    {
        public HostServicesTests()
        {
            CoreServices.Initialize();
        }

        [Fact]
        public void PingOfLoopbackAnswers()
        {
            var parameter = new IsOnlineParameter("127.0.0.1") { Method = PingConnectionMethod.Ping, PacketCount = 1 };

            Assert.True(PingManager.IsOnline(parameter));
        }

        [Fact]
        public void PortCheckTellsOpenFromClosedLoopbackPort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            try
            {
                // the reachability check of an entry, and the helper that connects with a time limit
                Assert.True(PingManager.IsOnline(new IsOnlineParameter("127.0.0.1:" + port) { Method = PingConnectionMethod.ScanPort }));
                using (var client = new TcpClientHelper("127.0.0.1", port, 5000).Connect())
                {
                    Assert.True(client.Connected);
                }
            }
            finally
            {
                listener.Stop();
            }

            Assert.False(PingManager.IsOnline(new IsOnlineParameter("127.0.0.1") { Port = port, Method = PingConnectionMethod.PingThenScanPort }));
            Assert.Throws<SocketException>(() => new TcpClientHelper("127.0.0.1", port, 5000).Connect());
        }

        [Fact]
        public void CustomProxyCarriesTheWebRequest()
        {
            var proxy = new TcpListener(IPAddress.Loopback, 0);
            proxy.Start();
            var settings = OptionManager.Options.DefaultProxy;
            string requestLine = null;
            var server = new Thread(() =>
            {
                using (var client = proxy.AcceptTcpClient())
                using (var stream = client.GetStream())
                {
                    var reader = new StreamReader(stream, Encoding.ASCII);
                    requestLine = reader.ReadLine();
                    while (!string.IsNullOrEmpty(reader.ReadLine()))
                    {
                    }
                    var answer = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 2\r\nConnection: close\r\n\r\nok");
                    stream.Write(answer, 0, answer.Length);
                }
            });
            server.Start();
            try
            {
                OptionManager.Options.DefaultProxy = new Daldevel.RemoteDesktopManager.Business.Options.Option.ProxySettings
                {
                    ProxySettingType = ProxySettingType.Custom,
                    Address = "127.0.0.1",
                    Port = ((IPEndPoint)proxy.LocalEndpoint).Port,
                    BypassOnLocal = false,
                };
                var request = WebRequest.Create("http://entries.example.invalid/list");
                ProxyManager.ApplyProxy(request);

                using (var response = request.GetResponse())
                using (var reader = new StreamReader(response.GetResponseStream()))
                {
                    Assert.Equal("ok", reader.ReadToEnd());
                }
                server.Join();
                Assert.Equal("GET http://entries.example.invalid/list HTTP/1.1", requestLine);
            }
            finally
            {
                OptionManager.Options.DefaultProxy = settings;
                proxy.Stop();
            }
        }

        [Fact]
        public void SystemServiceDescribesTheDevice()
        {
            LocalizationManager.Initialize();
            var service = new SystemService();
            ServiceContainer.Register(typeof(ISystemService), service);

            Assert.Equal("google Pixel 3, Android 9 (API 28)", service.OSInfo);
            Assert.True(Kernel.SystemService.IsThreeFingerTouchSupported);
        }

        private sealed class Activity : Android.Support.V4.App.FragmentActivity
        {
            public Android.Content.Intent Started;

            public override void StartActivity(Android.Content.Intent intent)
            {
                Started = intent;
            }
        }

        [Fact]
        public void TrackingOpensCampaignAddressAndRecordsTheApplication()
        {
            var activity = new Activity();
            var previous = Daldevel.Utils.Android.ApplicationUtils.CurrentActivity;
            Daldevel.Utils.Android.ApplicationUtils.SetCurrentActivity(activity);
            try
            {
                TrackingManager.OpenUrl("127.0.0.1/help#top", TrackingManager.CampaignHelp);
                Assert.Equal(Android.Content.Intent.ActionView, activity.Started.Action);
                Assert.StartsWith("http://127.0.0.1/help?utm_medium=Help&utm_source=RDM&utm_campaign=", activity.Started.Data.ToString());
                Assert.EndsWith("#top", activity.Started.Data.ToString());

                TrackingManager.TrackApplication();
                var browser = (Android.Webkit.WebView)typeof(TrackingManager).GetField("_browser", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                Assert.Contains("/application?version=", browser.Url);
            }
            finally
            {
                Daldevel.Utils.Android.ApplicationUtils.SetCurrentActivity(previous);
            }
        }

        [Fact]
        public void ThreadManagerRunsWorkInTheBackground()
        {
            using (var done = new ManualResetEventSlim())
            {
                int caller = Thread.CurrentThread.ManagedThreadId;
                int worker = caller;
                ThreadManager.Execute(() => { worker = Thread.CurrentThread.ManagedThreadId; done.Set(); });

                Assert.True(done.Wait(5000));
                Assert.NotEqual(caller, worker);
            }
        }

        [Fact]
        public void AutoOpenAtStartOffersTheStartupPlayList()
        {
            var output = new StringWriter();
            OpenTests.UseXmlDataSource(new StringReader("n\n"), output);
            var entry = ConnectionManager.CreateConnectionInstance(ConnectionType.SSHShell);
            entry.Name = "Build server";
            ConnectionManager.AddConnection(ConnectionManager.DataSource, entry);
            Assert.True(PlayListManager.SavePlayList(PlayListManager.ClonePlayList(new ConnectionPlayList("Startup", new[] { entry }), true)));
            OptionManager.Options.DefaultPlayList = "Startup";
            OptionManager.Options.PlayListConfirmationAtStartup = true;
            Daldevel.RemoteDesktopManager.Properties.Settings.Default.ReloadSessionAtStartup = true;
            ServiceContainer.Register(typeof(IAutoOpenService), new AutoOpenService());

            ServiceContainer.Resolve<IAutoOpenService>().Process();

            Assert.Contains("  Build server", output.ToString());
            Assert.Contains("Open the entries of last time again?", output.ToString());
        }

        [Fact]
        public void IxdaZoLoaderLoadsTheNativeLibrary()
        {
            string folder = Path.GetDirectoryName(typeof(IxdaZo.IxdaZoLoader).Assembly.Location);

            IxdaZo.IxdaZoLoader.Absolute(folder);

            Assert.True(IxdaZo.IxdaZoLoader.IsLoaded);
            Assert.Contains(File.ReadAllLines("/proc/self/maps"), line => line.EndsWith(Path.Combine(folder, "libIxdaZo.so")));
        }

        [Fact]
        public void WebBrowserServiceBuildsTheAddressAndHandsItToTheShell()
        {
            ServiceContainer.Register(typeof(IWebBrowserService), new WebBrowserService());
            var browser = ServiceContainer.Resolve<IWebBrowserService>();
            Assert.Equal("http://CORP%5cbob:p%40ss@127.0.0.1:8080/app?x=1", browser.InsertBasicAuthentication("http://127.0.0.1:8080/app?x=1", "bob", "CORP", "p@ss", false));

            // the shell that opens an address in the default browser, recording what it is given
            string folder = Path.Combine(Path.GetTempPath(), "rdm-shell-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string log = Path.Combine(folder, "opened");
            File.WriteAllText(Path.Combine(folder, "explorer.exe"), "#!/bin/sh\necho \"$@\" >> '" + log + "'\n");
            System.Diagnostics.Process.Start("chmod", "+x " + Path.Combine(folder, "explorer.exe")).WaitForExit();
            string path = Environment.GetEnvironmentVariable("PATH");
            Environment.SetEnvironmentVariable("PATH", folder + ":" + path);
            try
            {
                var entry = new Connection { ConnectionType = ConnectionType.WebBrowser, Name = "Intranet" };
                var result = browser.OpenBrowser(entry, null, "http://127.0.0.1:8080/app", WebBrowserApplication.Safari, OpenConnectionMode.Normal);

                result.Process.WaitForExit();
                Assert.Same(entry, result.Connection);
                Assert.Equal("-g http://127.0.0.1:8080/app", File.ReadAllText(log).Trim());
            }
            finally
            {
                Environment.SetEnvironmentVariable("PATH", path);
            }
        }

        [Fact]
        public void ErrorServiceShowsLoginFailuresAndAsksToReconnectOnNetworkFailures()
        {
            var output = new StringWriter();
            OpenTests.UseXmlDataSource(new StringReader(string.Empty), output);
            ServiceContainer.Register(typeof(IErrorService), new ErrorService());
            var errors = ServiceContainer.Resolve<IErrorService>();

            Assert.True(errors.HandleError(new Daldevel.RemoteDesktopManager.Business.RDMSLoginException("Wrong password for admin")));
            Assert.Contains("Wrong password for admin", output.ToString());

            Assert.True(errors.HandleError(new SocketException((int)SocketError.ConnectionRefused)));
            Assert.Contains("Unable to connect to Local", output.ToString());
        }

        [Fact]
        public void VPNOfEntriesConnectsWithItsCredentialsAndClosesWithTheLastEntryOfItsGroup()
        {
            OpenTests.UseXmlDataSource(new StringReader(string.Empty), new StringWriter());
            ServiceContainer.Register(typeof(IVPNService), new VPNService());
            var account = new Connection { ID = Guid.NewGuid(), Name = "VPN account", ConnectionType = ConnectionType.Credential };
            account.Credentials.UserName = "jdoe";
            account.Credentials.Password = "s3cret";
            ConnectionManager.AddConnection(ConnectionManager.DataSource, account);
            Connection Entry(string name)
            {
                var entry = ConnectionManager.CreateConnectionInstance(ConnectionType.RDPConfigured);
                entry.Name = name;
                entry.VPN.Enabled = true;
                entry.VPN.Application = VPNApplication.Cisco;
                entry.VPN.VPNName = "Office";
                entry.VPN.VPNGroupName = "HQ";
                entry.VPN.VPNCredentialConnectionID = account.ID.ToString();
                return entry;
            }
            var first = Entry("srv1");
            var second = Entry("srv2");
            var vpn = Kernel.VPNService;

            var result = vpn.OpenVPN(first);
            Assert.True(result.Opened);
            Assert.Equal("Office", result.Name);
            Assert.Equal("jdoe", first.VPN.UserName);
            Assert.True(vpn.OpenVPN(second).Opened);

            // the VPN stays up while an entry of its group uses it
            Assert.True(vpn.CloseVPN(first));
            Assert.Equal(new[] { "Office" }, vpn.GetOpenedConnections().Select(c => c.Name));
            Assert.True(vpn.CloseVPN(second));
            Assert.Empty(vpn.GetOpenedConnections());
            Assert.False(vpn.CloseVPN(second, true));
        }

        [Fact]
        public void TeamServerMailsSubscribersOfEditedEntriesAndRunsRemoteCommands()
        {
            ServiceContainer.Register(typeof(IUIService), new ConsoleUIService(new StringReader(string.Empty), TextWriter.Null));
            ServiceContainer.Register(typeof(IApplicationService), new SQLiteTests.Application());
            using (var smtp = new SmtpListener())
            using (var server = TeamServerFixture.Start(true))
            {
                server.SmtpPort = smtp.Port;
                var ds = new Daldevel.RemoteDesktopManager.Business.DataSources.RDMSConnectionDataSource { ID = Guid.NewGuid(), Name = "Team", Server = $"http://127.0.0.1:{server.Port}/", UserName = "admin", Password = "s3cret" };
                OptionManager.Options.DataSourceList.Clear();
                OptionManager.Options.DataSourceList.Add(ds);
                ConnectionManager.DataSource = ds;
                Assert.Equal(Daldevel.RemoteDesktopManager.Business.Entities.ServerLoginResult.Successful, ds.Login(true));
                Assert.True(ConnectionManager.RefreshConnections());
                var admin = ds.Security.GetUser();
                admin.UserAccount.Email = "admin@team.test";
                ds.Security.SaveUser(admin, true, null, null, null, Daldevel.RemoteDesktopManager.Business.Entities.SaveUserElement.All);

                ServiceContainer.Register(typeof(IEmailNotificationService), new EmailNotificationService());
                var notifications = ServiceContainer.Resolve<IEmailNotificationService>();
                var subscription = new Daldevel.RemoteDesktopManager.Business.Entities.SubscriptionEntity { UserID = admin.UserSecurity.ID, IsActive = true, IsEdit = true, GroupNames = new[] { "Servers" } };
                Assert.Equal(Daldevel.RemoteDesktopManager.Business.Entities.SaveResult.OK, notifications.SaveSubscriptions(new[] { subscription }).Single().Result);
                Assert.True(notifications.GetSubscriptions(admin.UserSecurity.ID).Single().IsEdit);

                var outside = ConnectionManager.CreateConnectionInstance(ConnectionType.SSHShell);
                outside.Name = "Router";
                ConnectionManager.AddConnection(ds, outside);
                ConnectionManager.SaveConnection(ds, outside);
                var entry = ConnectionManager.CreateConnectionInstance(ConnectionType.RDPConfigured);
                entry.Name = "Build server";
                entry.Group = "Servers";
                ConnectionManager.AddConnection(ds, entry);
                entry.Host = "127.0.0.1";
                ConnectionManager.SaveConnection(ds, entry);

                var mail = smtp.Received(1).Single();
                Assert.Equal("admin@team.test", mail.Key);
                Assert.Contains("Subject: Entry edited: Build server", mail.Value);

                ServiceContainer.Register(typeof(IRemoteCommandService), new RemoteCommandService());
                Assert.True(ServiceContainer.Resolve<IRemoteCommandService>().SupportsRemoteCommands(entry));
                Assert.Equal("hi", ds.ExecuteRemoteCommand<string, string>("Echo", null, "hi"));
            }
        }

        [Fact]
        public void NotificationsListExpiredEntriesUntilIgnored()
        {
            OpenTests.UseXmlDataSource(new StringReader(string.Empty), new StringWriter());
            var expired = ConnectionManager.CreateConnectionInstance(ConnectionType.RDPConfigured);
            expired.Name = "Old server";
            expired.MetaInformation.Expiration = DateTime.UtcNow.AddDays(-1);
            ConnectionManager.AddConnection(ConnectionManager.DataSource, expired);
            var current = ConnectionManager.CreateConnectionInstance(ConnectionType.RDPConfigured);
            current.Name = "New server";
            current.MetaInformation.Expiration = DateTime.UtcNow.AddDays(30);
            ConnectionManager.AddConnection(ConnectionManager.DataSource, current);

            NotificationManager.Refresh();
            var notification = Assert.Single(NotificationManager.List, n => n.DescriptorID == "ExpiredConnection");
            Assert.Equal(expired.ID, notification.ConnectionID);
            Assert.StartsWith("The entry Old server expired on", notification.Message);

            NotificationManager.IgnoreNotification(notification);
            Assert.DoesNotContain(NotificationManager.List, n => n.DescriptorID == "ExpiredConnection");
            OptionManager.OptionExtension.IgnoredNotificationList.Clear();
        }

        [Fact]
        public void InventoryReportShowsTheMachinesRecords()
        {
            var info = new InventorySystemInformation
            {
                System = new InventorySystem { Manufacturer = "QEMU", Model = "virt" },
                OperatingSystem = new InventoryOperatingSystem { ComputerName = Environment.MachineName, Caption = "Debian <12>", TotalVisibleMemorySize = 2048 },
                Processors = new[] { new InventoryProcessor { ComputerName = Environment.MachineName, Name = "cpu0", NumberOfCores = Environment.ProcessorCount, MaxClockSpeed = 2000 } },
                NetworkAdapters = new[] { new InventoryNetworkAdapter { Name = "lo", IPAddress = "127.0.0.1" } },
            };

            string html = InventoryManager.GetSystemInformationHtml(info, "Inventory of <host>");

            Assert.Contains("<title>Inventory of &lt;host&gt;</title>", html);
            Assert.Contains("Debian &lt;12&gt;", html);
            // memory in kilobytes shown as a size, clock speed with its unit
            Assert.Contains(Daldevel.Utils.FileUtils.GetDisplayFileSize(2048 * 1000).TrimStart(' '), html);
            Assert.Contains("2000 MHz", html);
            Assert.Contains("127.0.0.1", html);
        }

        [Theory]
        [InlineData("XML")]
        [InlineData("SQLite")]
        public void DiagnosticReportDescribesTheDataSourceAndItsEntries(string kind)
        {
            OpenTests.UseXmlDataSource(new StringReader(string.Empty), new StringWriter());
            if (kind == "SQLite")
            {
                SQLiteTests.Select(SQLiteTests.TempDatabase());
            }

            var entry = ConnectionManager.CreateConnectionInstance(ConnectionType.RDPConfigured);
            entry.Name = "Server";
            ConnectionManager.AddConnection(ConnectionManager.DataSource, entry);
            ServiceContainer.Register(typeof(IConnectionOverrideService), new ConnectionOverrideService());
            ServiceContainer.Register(typeof(IDiagnosticService), new DiagnosticService());

            string report = Kernel.DiagnosticService.CreateDiagnosticReport();

            Assert.StartsWith("Remote Desktop Manager Diagnostic Report:", report);
            Assert.Contains("Datasource Id: " + ConnectionManager.DataSource.ID, report);
            Assert.Contains("Connection entries: 1 ", report);
            Assert.Contains("Datasource type: " + kind, report);
            // the size of the entries exported to a file
            Assert.DoesNotContain("Datasource size: -1", report);
        }
    }
}
