using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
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
    public class OfflineTests : IDisposable, IClassFixture<OnlineServerFixture>, IClassFixture<TeamServerFixture>
    {
        private readonly Android.Support.V4.App.FragmentActivity previousActivity = Daldevel.Utils.Android.ApplicationUtils.CurrentActivity;
        private readonly OnlineServerFixture online;
        private readonly TeamServerFixture team;

        // The app's screen is up, as on the phone: the offline saves hand their work to its UI thread. The console
        // answers every question with its default (the offline edits are applied).
        public OfflineTests(OnlineServerFixture online, TeamServerFixture team)
        {
            this.online = online;
            this.team = team;
            Daldevel.Utils.Android.ApplicationUtils.SetCurrentActivity(new Android.Support.V4.App.FragmentActivity());
            CoreServices.Initialize();
            ServiceContainer.Register(typeof(IUIService), new ConsoleUIService(new StringReader(string.Empty), TextWriter.Null));
            ServiceContainer.Register(typeof(IApplicationService), new ApplicationService());
        }

        public void Dispose()
        {
            Daldevel.Utils.Android.ApplicationUtils.SetCurrentActivity(previousActivity);
            OptionManager.Options.OfflineEngineType = OfflineEngineType.DALDEVEL;
        }

        private static void WaitFor(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(20), "timed out");
                Thread.Sleep(50);
            }
        }

        // The online service's or the team server's data source, signed in as the account of its stand-in.
        private BaseConnectionDataSource DataSource(bool onlineService)
        {
            if (onlineService)
            {
                return new RDMOConnectionDataSource { ID = Guid.NewGuid(), Name = "Online", Server = online.Url, DataSourceID = online.Server.DataSourceID(OnlineServerFixture.Email), UserName = OnlineServerFixture.Email, Password = OnlineServerFixture.Password };
            }

            return new RDMSConnectionDataSource { ID = Guid.NewGuid(), Name = "Team", Server = team.Url, UserName = "admin", Password = "s3cret" };
        }

        private static Connection Add(BaseConnectionDataSource ds, ConnectionType type, string name, string host)
        {
            var connection = ConnectionManager.CreateConnectionInstance(type);
            connection.Name = name;
            connection.Host = host;
            ConnectionManager.AddConnection(ds, connection);
            return connection;
        }

        // Waits until a copy of the offline file, opened by a new engine as at the next start (the data-model version
        // is kept with the data source), gives back the entries.
        private static void WaitUntilKept(BaseConnectionDataSource ds, params string[] names)
        {
            var next = new SQLiteConnectionDataSource { ID = Guid.NewGuid(), OfflineMode = OfflineMode.AllowAll, OfflineVersion = ds.OfflineVersion };
            WaitFor(() =>
            {
                var engine = (BaseOfflineEngine)Activator.CreateInstance(ds.OfflineEngine.GetType(), next);
                using (var source = new FileStream(ds.OfflineEngine.OfflineFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (var target = File.Create(engine.OfflineFileName))
                {
                    source.CopyTo(target);
                }

                var read = engine.LoadConnectionsFromOfflineFile().Select(c => c.Name).OrderBy(n => n).ToArray();
                engine.OfflineUnloaded();
                return read.SequenceEqual(names);
            });
        }

        // A start of the app with the data source: a new copy of it, as read from the options, with nothing loaded yet.
        // It may go offline and pings its server to find out whether it answers (the data source's own options).
        private BaseConnectionDataSource Start(bool onlineService, Guid id)
        {
            var ds = DataSource(onlineService);
            ds.ID = id;
            ds.OfflineMode = OfflineMode.AllowAll;
            ds.PingOnlineMethod = Daldevel.RemoteDesktopManager.Business.PingOnlineMethod.Ping;
            OptionManager.Options.DataSourceList.Clear();
            OptionManager.Options.DataSourceList.Add(ds);
            ConnectionManager.ClearLoadedDataSource();
            SecurityManager.ResetUserSecurityContextAndCaches();
            ConnectionManager.DataSource = ds;
            return ds;
        }

        // With offline mode allowed by the data source's settings, saved by a client to its server, the entries go to
        // the offline file (OpenMCDF v2 by default, encrypted; a file that is not an offline file is replaced). At the
        // next start with the server stopped, the data source goes offline and reads them there; an entry edited
        // offline is kept as an edit, and at the next start with the server back it is saved to the server. The
        // cached entries are not offline edits (also with the OpenMCDF v1 engine chosen in the options).
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        [InlineData(false, OfflineEngineType.OpenMCDF)]
        public void EntriesAreCachedReadOfflineEditedAndSynced(bool onlineService, OfflineEngineType engine = OfflineEngineType.DALDEVEL)
        {
            OptionManager.Options.OfflineEngineType = engine;
            var admin = DataSource(onlineService);
            admin.Login();
            var settings = admin.GetDataSourceSettings();
            settings.OfflineMode = OfflineMode.AllowAll;
            admin.SaveDataSourceSettings(settings);

            var id = Guid.NewGuid();
            var ds = Start(onlineService, id);
            Assert.False(OfflineManager.OfflineModeAvailable(ds));
            File.WriteAllText(ds.OfflineEngine.OfflineFileName, "not an offline file");
            Assert.True(ConnectionManager.RefreshConnections());
            Assert.Equal(OfflineMode.AllowAll, OfflineManager.OfflineMode);
            var rdp = Add(ds, ConnectionType.RDPConfigured, "Server", "10.0.0.1");
            Add(ds, ConnectionType.SSH, "Router", "10.0.0.9");
            WaitUntilKept(ds, "Router", "Server");
            Assert.False(OfflineManager.HasOfflineChanges);
            var raw = File.ReadAllBytes(ds.OfflineEngine.OfflineFileName);
            Assert.DoesNotContain("10.0.0.1", Encoding.UTF8.GetString(raw) + Encoding.Unicode.GetString(raw));

            Action whileStopped = () =>
            {
                ds = Start(onlineService, id);
                Assert.False(DataSourceManager.IsDataSourceOnline(ds));
                OfflineManager.GoOffline(ds);
                Assert.True(OfflineManager.IsOffline);
                Assert.Equal(new[] { "Router", "Server" }, ConnectionManager.Connections.Select(c => c.Name).OrderBy(n => n));
                var server = ConnectionManager.FindConnection(rdp.ID);
                server.Host = "10.0.0.2";
                ConnectionManager.SaveConnection(ds, server);
                Assert.True(OfflineManager.HasOfflineChanges);
            };
            if (onlineService)
            {
                online.WhileStopped(whileStopped);
            }
            else
            {
                team.WhileStopped(whileStopped);
            }

            Start(onlineService, id);
            Assert.True(ConnectionManager.RefreshConnections());
            Assert.False(OfflineManager.IsOffline);
            Assert.False(OfflineManager.HasOfflineChanges);
            var other = DataSource(onlineService);
            other.Login();
            other.GetDataSourceSettings();
            Assert.Equal("10.0.0.2", other.GetConnections().Single(c => c.ID == rdp.ID).Host);
        }
    }
}
