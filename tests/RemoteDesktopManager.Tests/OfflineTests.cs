using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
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
        private readonly StringWriter output = new StringWriter();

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
        // is kept with the data source), gives back the entries (the stand-in's entries of other tests beside them).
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
                return names.All(read.Contains);
            });
        }

        // A start of the app with the data source: the options, with the data source as the last start left it, are
        // saved to their file and read back, with nothing loaded yet. The data source may go offline (its own option);
        // the console answers the app's questions with the input.
        private BaseConnectionDataSource Start(bool onlineService, Guid id, string input = "")
        {
            ServiceContainer.Register(typeof(IUIService), new ConsoleUIService(new StringReader(input), output));
            if (!OptionManager.Options.DataSourceList.Any(d => d.ID == id))
            {
                var first = DataSource(onlineService);
                first.ID = id;
                first.OfflineMode = OfflineMode.AllowAll;
                OptionManager.Options.DataSourceList.Clear();
                OptionManager.Options.DataSourceList.Add(first);
            }

            OptionManager.SaveOptions();
            OptionManager.LoadOptions();
            var ds = OptionManager.Options.DataSourceList.Single(d => d.ID == id);
            ConnectionManager.ClearLoadedDataSource();
            SecurityManager.ResetUserSecurityContextAndCaches();
            // nothing selected yet: the app takes the data source from the options
            typeof(ConnectionManager).GetField("_dataSource", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            Assert.Same(ds, ConnectionManager.DataSource);
            return ds;
        }

        // An administrator allows offline mode in the data source's settings on its server.
        private void AllowOffline(bool onlineService)
        {
            var admin = DataSource(onlineService);
            admin.Login();
            var settings = admin.GetDataSourceSettings();
            settings.OfflineMode = OfflineMode.AllowAll;
            admin.SaveDataSourceSettings(settings);
        }

        // With offline mode allowed by the data source's settings, saved by a client to its server, the entries go to
        // the offline file (OpenMCDF v2 by default, encrypted; a file that is not an offline file is replaced). At the
        // next start with the server stopped, a refresh ends in the app's question: cancel leaves the data source not
        // loaded (and the next start still asks), offline reads the entries from the offline file; an entry edited and
        // one added offline are kept, and at the next start with the server back both are offered, saved to the server
        // and listed. The cached entries are not offline edits (also with the OpenMCDF v1 engine chosen in the options).
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        [InlineData(false, OfflineEngineType.OpenMCDF)]
        public void EntriesAreCachedReadOfflineEditedAndSynced(bool onlineService, OfflineEngineType engine = OfflineEngineType.DALDEVEL)
        {
            OptionManager.Options.OfflineEngineType = engine;
            AllowOffline(onlineService);
            var id = Guid.NewGuid();
            var ds = Start(onlineService, id);
            Assert.False(OfflineManager.OfflineModeAvailable(ds));
            File.WriteAllText(ds.OfflineEngine.OfflineFileName, "not an offline file");
            Assert.True(ConnectionManager.RefreshConnections());
            Assert.Equal(OfflineMode.AllowAll, OfflineManager.OfflineMode);
            var rdp = Add(ds, ConnectionType.RDPConfigured, "Server", "10.0.0.1");
            Add(ds, ConnectionType.SSH, "Router", "10.0.0.9");
            WaitUntilKept(ds, "Router", "Server");
            Connection added = null;
            Assert.False(OfflineManager.HasOfflineChanges);
            var raw = File.ReadAllBytes(ds.OfflineEngine.OfflineFileName);
            Assert.DoesNotContain("10.0.0.1", Encoding.UTF8.GetString(raw) + Encoding.Unicode.GetString(raw));

            Action whileStopped = () =>
            {
                Start(onlineService, id, "c\n");
                ConnectionManager.RefreshConnections();
                Assert.Contains("Unable to connect to ", output.ToString());
                Assert.False(OfflineManager.IsOffline);
                ds = Start(onlineService, id, "o\n");
                ConnectionManager.RefreshConnections();
                Assert.True(OfflineManager.IsOffline);
                var server = ConnectionManager.FindConnection(rdp.ID);
                Assert.NotNull(server);
                server.Host = "10.0.0.2";
                ConnectionManager.SaveConnection(ds, server);
                added = Add(ds, ConnectionType.SSH, "Switch", "10.0.0.7");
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
            Assert.Contains("Offline Add: Switch", output.ToString());
            Assert.Equal("10.0.0.2", ConnectionManager.FindConnection(rdp.ID).Host);
            Assert.NotNull(ConnectionManager.FindConnection(added.ID));
            // the queue of offline data lists its own files, not the cache beside them
            var queued = Path.Combine(FileManager.OfflineDataDirectory, "queued.dat");
            File.WriteAllText(queued, string.Empty);
            Assert.Equal(new[] { queued }, FileManager.GetOfflineDataFileNames());
            File.Delete(queued);
            var other = DataSource(onlineService);
            other.Login();
            other.GetDataSourceSettings();
            Assert.Equal("10.0.0.2", other.GetConnections().Single(c => c.ID == rdp.ID).Host);
            Assert.Contains(other.GetConnections(), c => c.ID == added.ID);
        }

        // The team server stops during a session: a save (whose failure the screen hands to the app's error service) and
        // a refresh each end in the app's question, and offline gives the cached entries.
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ASaveOrARefreshAfterTheTeamServerStoppedAsksToGoOffline(bool save)
        {
            AllowOffline(false);
            var ds = Start(false, Guid.NewGuid(), "o\n");
            Assert.True(ConnectionManager.RefreshConnections());
            var server = Add(ds, ConnectionType.RDPConfigured, "Server", "10.0.0.1");
            WaitUntilKept(ds, "Server");

            team.WhileStopped(() =>
            {
                if (save)
                {
                    server.Host = "10.0.0.2";
                    var error = Record.Exception(() => ConnectionManager.SaveConnection(ds, server));
                    Assert.True(ServiceContainer.Resolve<IErrorService>().HandleError(error));
                }
                else
                {
                    ConnectionManager.RefreshConnections();
                }

                Assert.Contains("Unable to connect to Team", output.ToString());
                Assert.True(OfflineManager.IsOffline);
                Assert.NotNull(ConnectionManager.FindConnection(server.ID));
            });
        }

        // An entry another client edits on the team server is listed with its edit at this client's next refresh.
        [Fact]
        public void AnEntryEditedByAnotherClientIsListedAtTheNextRefresh()
        {
            var ds = Start(false, Guid.NewGuid());
            Assert.True(ConnectionManager.RefreshConnections());
            var id = Add(ds, ConnectionType.SSH, "Router", "10.0.0.9").ID;

            var other = DataSource(false);
            other.Login();
            other.GetDataSourceSettings();
            var router = other.GetConnections().Single(c => c.ID == id);
            router.Host = "10.0.0.99";
            other.SaveConnection(router);

            Assert.True(ConnectionManager.RefreshConnections());
            Assert.Equal("10.0.0.99", ConnectionManager.FindConnection(id).Host);
        }
    }
}
