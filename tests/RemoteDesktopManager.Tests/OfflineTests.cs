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
    public class OfflineTests : IDisposable
    {
        private readonly Android.Support.V4.App.FragmentActivity previousActivity = Daldevel.Utils.Android.ApplicationUtils.CurrentActivity;

        // The app's screen is up, as on the phone: the offline saves hand their work to its UI thread.
        public OfflineTests()
        {
            Daldevel.Utils.Android.ApplicationUtils.SetCurrentActivity(new Android.Support.V4.App.FragmentActivity());
            CoreServices.Initialize();
            ServiceContainer.Register(typeof(IUIService), new ConsoleUIService(new StringReader(string.Empty), TextWriter.Null));
            ServiceContainer.Register(typeof(IApplicationService), new SQLiteTests.Application());
        }

        public void Dispose()
        {
            Daldevel.Utils.Android.ApplicationUtils.SetCurrentActivity(previousActivity);
            OptionManager.Options.OfflineEngineType = default(OfflineEngineType);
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

        // A SQLite data source that may go offline, with the engine chosen by the options; the offline file may be
        // prepared before the data source is first used.
        private static SQLiteConnectionDataSource Create(OfflineEngineType engineType, out string file, bool settingsAllowOffline = false)
        {
            OptionManager.Options.OfflineEngineType = engineType;
            var folder = Path.Combine(Path.GetTempPath(), "rdm-offline-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            file = Path.Combine(folder, "entries.db");
            var ds = settingsAllowOffline ? new RemoteDataSource() : new SQLiteConnectionDataSource();
            ds.ID = Guid.NewGuid();
            ds.Name = "Local";
            ds.DatabasePath = file;
            ds.OfflineMode = OfflineMode.AllowAll;
            return ds;
        }

        // A database whose saved settings allow offline mode, as a server's data-source settings do (the generic
        // database data source keeps none): no refresh finds offline mode off and clears the offline file meanwhile.
        private class RemoteDataSource : SQLiteConnectionDataSource
        {
            public override DataSourceSettings GetDataSourceSettings()
            {
                var settings = base.GetDataSourceSettings();
                settings.OfflineMode = OfflineMode.AllowAll;
                return settings;
            }
        }

        // Selects the data source, online; its offline cache is read once before any entry is added, as reading it
        // while entries are being merged in the background may drop them from the engine's memory.
        private static void Select(SQLiteConnectionDataSource ds)
        {
            OptionManager.Options.DataSourceList.Clear();
            OptionManager.Options.DataSourceList.Add(ds);
            ConnectionManager.DataSource = ds;
            Assert.True(DataSourceManager.UpgradeDatabase());
            Assert.True(ConnectionManager.RefreshConnections());
            ConnectionManager.DataSourceSettings.OfflineMode = OfflineMode.AllowAll;
            Assert.Empty(ds.OfflineEngine.LoadConnectionsFromOfflineFile());
        }

        private static Connection Add(SQLiteConnectionDataSource ds, ConnectionType type, string name, string host)
        {
            var connection = ConnectionManager.CreateConnectionInstance(type);
            connection.Name = name;
            connection.Host = host;
            ConnectionManager.AddConnection(ds, connection);
            return connection;
        }

        // Refreshes the data source online, which saves its offline cache in the background, and waits until a copy of
        // the offline file, opened by a new engine as at the next start (the data-model version is kept with the data
        // source), gives back the entries.
        private static void WaitUntilKept(SQLiteConnectionDataSource ds, params string[] names)
        {
            Assert.True(ConnectionManager.RefreshConnections());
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

        // The entries of the data source go to the offline file of the engine the options name (OpenMCDF v2 by default),
        // encrypted, and read back from it at the next start; with the data source unreachable they are read offline, an
        // entry edited offline is kept as an edit and applied when back online, and clearing the cache empties it.
        [Theory]
        [InlineData(OfflineEngineType.SQLite, typeof(SqLiteOfflineEngine))]
        [InlineData(default(OfflineEngineType), typeof(OpenMCDFv2OfflineEngine))]
        [InlineData(OfflineEngineType.OpenMCDF, typeof(OpenMCDFOfflineEngine))]
        public void EntriesAreCachedReadOfflineEditedAndSynced(OfflineEngineType engineType, Type engineClass)
        {
            var ds = Create(engineType, out var file, true);
            Select(ds);
            var rdp = Add(ds, ConnectionType.RDPConfigured, "Server", "10.0.0.1");
            Add(ds, ConnectionType.SSH, "Router", "10.0.0.9");
            var engine = ds.OfflineEngine;
            Assert.IsType(engineClass, engine);
            WaitFor(() => engine.LoadConnectionsFromOfflineFile().Count() == 2);
            WaitUntilKept(ds, "Router", "Server");

            byte[] raw;
            using (var stream = new FileStream(engine.OfflineFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                raw = memory.ToArray();
            }

            Assert.DoesNotContain("10.0.0.1", Encoding.UTF8.GetString(raw) + Encoding.Unicode.GetString(raw));

            File.Move(file, file + ".away");
            OfflineManager.GoOffline(ds);
            Assert.True(OfflineManager.IsOffline);
            Assert.Equal(new[] { "Router", "Server" }, OfflineManager.PreloadConnections(ds).Select(c => c.Name).OrderBy(n => n));

            var server = ConnectionManager.FindConnection(rdp.ID);
            server.Host = "10.0.0.2";
            ConnectionManager.SaveConnection(ds, server);
            Assert.True(OfflineManager.HasOfflineChanges);
            var change = OfflineManager.GetOfflineEdits(ds).Single(c => c.Offline.OfflineAction != OfflineAction.None);
            Assert.Equal(new object[] { rdp.ID, "10.0.0.2", OfflineAction.Edit }, new object[] { change.Offline.ID, change.Offline.Host, change.Offline.OfflineAction });

            File.Move(file + ".away", file);
            OfflineManager.GoOnline();
            Assert.False(OfflineManager.IsOffline);
            Assert.Equal("10.0.0.2", ds.GetConnections().Single(c => c.ID == rdp.ID).Host);

            Assert.True(OfflineManager.ClearCache(ds));
            Assert.Empty(ds.OfflineEngine.LoadConnectionsFromOfflineFile());
        }

        // Without an offline file the data source can't go offline; a file that is not an offline file is replaced
        // by a new one, which then keeps the entries (the compound-file engines; the SQLite engine's replacement runs
        // in the background save of the first refresh, which the test can't wait for).
        [Theory]
        [InlineData(default(OfflineEngineType))]
        [InlineData(OfflineEngineType.OpenMCDF)]
        public void MissingOrCorruptOfflineFile(OfflineEngineType engineType)
        {
            var ds = Create(engineType, out _);
            Assert.False(OfflineManager.OfflineModeAvailable(ds));
            File.WriteAllText(ds.OfflineEngine.OfflineFileName, "not an offline file");

            Select(ds);
            Add(ds, ConnectionType.RDPConfigured, "Server", "10.0.0.1");
            WaitUntilKept(ds, "Server");
        }
    }
}
