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
    public class OfflineTests
    {
        public OfflineTests()
        {
            CoreServices.Initialize();
            ServiceContainer.Register(typeof(IUIService), new ConsoleUIService(new StringReader(string.Empty), TextWriter.Null));
            ServiceContainer.Register(typeof(IApplicationService), new SQLiteTests.Application());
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

        // The SQLite data source's entries go to the offline cache of each engine, are read back with the file gone,
        // an entry edited offline is applied when the file is back, and clearing the cache empties it.
        [Theory]
        [InlineData(OfflineEngineType.SQLite)]
        [InlineData(OfflineEngineType.OpenMCDFv2)]
        [InlineData(OfflineEngineType.OpenMCDF)]
        public void EntriesAreCachedReadOfflineEditedAndSynced(OfflineEngineType engineType)
        {
            OptionManager.Options.OfflineEngineType = engineType;
            var folder = Path.Combine(Path.GetTempPath(), "rdm-offline-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var file = Path.Combine(folder, "entries.db");
            var ds = new SQLiteConnectionDataSource { ID = Guid.NewGuid(), Name = "Local", DatabasePath = file, OfflineMode = OfflineMode.AllowAll };
            OptionManager.Options.DataSourceList.Clear();
            OptionManager.Options.DataSourceList.Add(ds);
            ConnectionManager.DataSource = ds;
            Assert.True(DataSourceManager.UpgradeDatabase());
            Assert.True(ConnectionManager.RefreshConnections());
            ConnectionManager.DataSourceSettings.OfflineMode = OfflineMode.AllowAll;

            var rdp = ConnectionManager.CreateConnectionInstance(ConnectionType.RDPConfigured);
            rdp.Name = "Server";
            rdp.Host = "10.0.0.1";
            ConnectionManager.AddConnection(ds, rdp);
            var ssh = ConnectionManager.CreateConnectionInstance(ConnectionType.SSH);
            ssh.Name = "Router";
            ConnectionManager.AddConnection(ds, ssh);
            var engine = ds.OfflineEngine;
            WaitFor(() => engine.LoadConnectionsFromOfflineFile().Count() == 2);
            Assert.Equal(engineType == OfflineEngineType.SQLite ? typeof(SqLiteOfflineEngine) : engineType == OfflineEngineType.OpenMCDF ? typeof(OpenMCDFOfflineEngine) : typeof(OpenMCDFv2OfflineEngine), engine.GetType());

            byte[] raw;
            using (var stream = new FileStream(engine.OfflineFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                raw = memory.ToArray();
            }

            Assert.DoesNotContain("10.0.0.1", Encoding.UTF8.GetString(raw));
            Assert.DoesNotContain("10.0.0.1", Encoding.Unicode.GetString(raw));

            File.Move(file, file + ".away");
            OfflineManager.GoOffline(ds);
            Assert.True(OfflineManager.IsOffline);
            Assert.Equal(new[] { "Router", "Server" }, ConnectionManager.Connections.Select(c => c.Name).OrderBy(n => n));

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
    }
}
