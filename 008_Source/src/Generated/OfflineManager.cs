/*
 * Keeps an offline cache of connections, security data and user settings for each data source, and
 * syncs edits made offline back to the live data source. GetOfflineEngine creates and caches one
 * engine per data source and repository. AllowOffline gates most operations by combining the data
 * source, settings and custom security modes, and it remembers the last result for each data
 * source. Merge feeds a queue that a low-priority thread-pool loop drains in batches per data
 * source; Close drains that queue on the caller's thread and stops it. Connection log events
 * raised while offline are written as encrypted files, and ProcessOfflineData replays them later.
 * GoOnline runs SaveOfflineChangesToOffline, which snapshots the engine state, lets the user
 * accept or reject each change, and restores the snapshot if the sync is declined.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Newtonsoft.Json;
using Daldevel.RemoteDesktopManager.Properties;
using System.Threading;

namespace Daldevel.RemoteDesktopManager.Managers
{
  public static partial class OfflineManager
  {
    /// <summary>
    /// Signature of the Saving event, which SaveOfflineEngineWorker raises on a thread-pool thread
    /// after it has written the security info and connections for the data source.
    /// </summary>
    public delegate void OfflineSaveEventHandler(BaseConnectionDataSource dataSource);
    
    /// <summary>
    /// Engine cache keyed by data source ID plus repository. Only GetOfflineEngine reads or writes
    /// it, always under _globalLock, so concurrent callers for the same key get the same engine
    /// instance.
    /// </summary>
    private static readonly Dictionary<string, BaseOfflineEngine> _offlineEngines;
    private static readonly object _globalLock = new object();
    /// <summary>
    /// The last mode AllowOffline computed for each data source, guarded by
    /// _dataSourceLastModeLock. Data sources that are no longer current are checked against this
    /// entry rather than re-evaluated, so their answer reflects the state when they were last
    /// current.
    /// </summary>
    private static readonly Dictionary<BaseConnectionDataSource, OfflineMode> _dataSourceLastMode;
    private static readonly object _dataSourceLastModeLock = new object();
    /// <summary>
    /// Connections handed in by Merge wait here for the background loop that the static constructor
    /// starts. Close also drains it, and after Close stops it the background loop ends on its next
    /// check.
    /// </summary>
    private static readonly BlockingQueue<BlockingCollectionItem> _offlineProcessQueue;

    /// <summary>
    /// Set only while LoadSecurity applies the security info read from the offline file.
    /// SetUserOverrides returns at once while it is true, so applying that info cannot overwrite
    /// the engine's stored overrides or their hashes.
    /// </summary>
    private static bool _settingsByPassSecurity;
    /// <summary>
    /// Suffix that makes offline log file names unique when several events are written within the
    /// same second, because the timestamp in the name has only one-second resolution.
    /// </summary>
    private static int _offlineDataCounter;

    /// <summary>
    /// Runs once before first use and starts the queue consumer. The queue must exist before
    /// QueueUserWorkItem is called, because it is passed as the worker's state object.
    /// </summary>
    static OfflineManager()
    {
      _offlineEngines = new Dictionary<string, BaseOfflineEngine>();
      _dataSourceLastMode = new Dictionary<BaseConnectionDataSource, OfflineMode>();

      _offlineProcessQueue = new BlockingQueue<BlockingCollectionItem>();

      _offlineDataCounter = 1;

      ThreadPool.QueueUserWorkItem(ProcessOfflineDataQueuePerEvents, _offlineProcessQueue);
    }

    /// <summary>
    /// Occurs when [the app request to save the data in offline mode].
    /// </summary>
    public static event OfflineSaveEventHandler Saving = null;

    /// <summary>
    /// Gets a value indicating whether this instance allow export.
    /// </summary>
    /// <value>
    ///   <c>true</c> if this instance allow export; otherwise, <c>false</c>.
    /// </value>
    public static bool AllowExport => false;

    /// <summary>
    /// True only when a current data source exists and the effective OfflineMode contains every
    /// flag of AllowAll. SaveOfflineChangesToOffline uses this to choose between a full sync and a
    /// plain data source refresh.
    /// </summary>
    public static bool AllowOfflineEdit
    {
      get
      {
        if (ConnectionManager.DataSource == null)
          return false;

        return AllowOffline(OfflineMode.AllowAll);
      }
    }

    public static BaseOfflineEngine CurrentOfflineEngine
    {
      get
      {
        return ConnectionManager.DataSource?.OfflineEngine;
      }
    }

    /// <summary>
    /// Each guard is cheaper than the engine query it protects. There is no engine, a sync is
    /// already running (so changes are being applied), the file is missing, or the mode lacks
    /// ReadWrite; in each of these cases the result is false without consulting the engine.
    /// </summary>
    public static bool HasOfflineChanges
    {
      get
      {
        using (DebugStopwatchManager.Create(nameof(HasOfflineChanges), true))
        {
          var currentOfflineEngine = CurrentOfflineEngine;
          if (currentOfflineEngine == null)
            return false;

          if (IsSyncingChanges)
            return false;

          if (OfflineFileExists(currentOfflineEngine) == false)
            return false;

          if (AllowOffline(currentOfflineEngine.DataSource, OfflineMode.ReadWrite) == false)
            return false;

          return currentOfflineEngine.HasOfflineChanges;
        }
      }
    }

    /// <summary>
    /// Only the OpenMCDFv2 and SQLite engines qualify. The older OpenMCDF engine is excluded, which
    /// matches DiagnoseOfflineCache having no diagnostic view for it.
    /// </summary>
    public static bool IsManageCacheSupported
    {
      get
      {
        var type = OfflineEngineType;
        return type == OfflineEngineType.OpenMCDFv2 || type == OfflineEngineType.SQLite;
      }
    }

    public static bool IsOffline
    {
      get
      {
        if (ConnectionManager.DataSource == null)
          return false;

        return ConnectionManager.DataSource.IsOffline;
      }
    }

    /// <summary>
    /// True when online, or when offline with the full AllowAll mode. Read-only offline sessions
    /// are the only case that yields false.
    /// </summary>
    public static bool IsOnlineOrWritableOffline
    {
      get
      {
        return (!IsOffline || AllowOffline(OfflineMode.AllowAll));
      }
    }

    /// <summary>
    /// Gets a value indicating whether this instance is offline feature is supported
    /// </summary>
    /// <value>
    ///   <c>true</c> if this instance is offline; otherwise, <c>false</c>.
    /// </value>
    public static bool IsSupported
    {
      get
      {
        if (ConnectionManager.DataSource == null)
          return false;

        return OfflineModeAvailable(ConnectionManager.DataSource);
      }
    }

    public static bool IsSyncingChanges { get; private set; }

    /// <summary>
    /// Gets the type of the offline engine.
    /// </summary>
    /// <value>
    /// The type of the offline engine.
    /// </value>
    public static OfflineEngineType OfflineEngineType
    {
      get
      {
        var engineType = OptionManager.Options.OfflineEngineType;
        if (engineType == OfflineEngineType.None)
          return OfflineEngineType.OpenMCDFv2;

        return engineType;
      }
    }

    /// <summary>
    /// The modes are flag sets combined with bitwise AND, so a flag survives only if the data
    /// source, its settings and, when custom security applies and is not invalidated, the custom
    /// security all grant it. A data source without SupportOfflineMode collapses the result to None
    /// whatever the other masks hold.
    /// </summary>
    public static OfflineMode OfflineMode
    {
      get
      {
        if (ConnectionManager.DataSource == null)
          return OfflineMode.None;

        if (ConnectionManager.DataSource.IsSecuritySupported)
        {
          var offlineMode = ConnectionManager.DataSource.OfflineMode
            & ConnectionManager.DataSourceSettings.OfflineMode;

          if (!SecurityManager.CustomSecurity.Invalidated)
            offlineMode &= SecurityManager.CustomSecurity.OfflineMode;
          
          return offlineMode & (ConnectionManager.DataSource.SupportOfflineMode ? OfflineMode.AllowAll : OfflineMode.None);

        }

        return ConnectionManager.DataSource.OfflineMode
            & ConnectionManager.DataSourceSettings.OfflineMode
            & (ConnectionManager.DataSource.SupportOfflineMode ? OfflineMode.AllowAll : OfflineMode.None);
      }
    }

    /// <summary>
    /// Gets the password.
    /// </summary>
    /// <value>
    /// The password.
    /// </value>
    public static System.Security.SecureString Password
    {
      get
      {
        if (OptionManager.Options.OfflineSecurity == OfflineSecurity.Password)
          return OptionManager.Options.OfflinePassword;

        return StringUtils.EmptySecureString;
      }
    }

    /// <summary>
    /// Get the private connection cache id.
    /// </summary>
    public static string PrivateConnectionCacheID
    {
      get
      {
        return CurrentOfflineEngine?.PrivateConnectionCacheID;
      }
    }

    /// <summary>
    /// Get the private connection settings
    /// </summary>
    public static string PrivateConnections
    {
      get
      {
        return CurrentOfflineEngine?.PrivateConnections;
      }
    }

    #region Offline

    /// <summary>
    /// Writes one edited connection into the offline cache, but only while offline with ReadWrite
    /// rights. Custom-offline data sources store it themselves. Otherwise the engine receives a
    /// copy, the connection's offline action only when ShouldSerializeOfflineAction says it is set
    /// (null otherwise), and the original data already recorded for that connection. Initialize
    /// runs first so the engine is ready before it is written to.
    /// </summary>
    public static void AddOrUpdate(Connection connection, BaseConnectionDataSource dataSource)
    {
      if (connection == null)
        return;

      if (dataSource == null)
        return;

      if (IsOffline == false)
        return;

      if (AllowOffline(dataSource, OfflineMode.ReadWrite) == false)
        return;

      if (dataSource.IsCustomOffline)
      {
        dataSource.SaveConnection(connection);
        return;
      }

      var con = connection.Copy();
      dataSource.OfflineEngine.Initialize();
      dataSource.OfflineEngine.AddOrUpdate(con, con.ShouldSerializeOfflineAction() ? (OfflineAction?)con.OfflineAction : null, dataSource.OfflineEngine.GetOriginalData(con));
    }

    /// <summary>
    /// Convenience overload for the current data source. Its default is ReadOnly, whereas the
    /// internal overload defaults to ReadWrite, so omitting the argument means different things
    /// depending on which overload is called.
    /// </summary>
    public static bool AllowOffline(OfflineMode mode = OfflineMode.ReadOnly)
    {
      return AllowOffline(ConnectionManager.DataSource, mode);
    }

    /// <summary>
    /// Changes the offline security settings.
    /// </summary>
    /// <param name="offlineSecurity">The offline security.</param>
    /// <param name="offlinePassword">The offline password.</param>
    /// <param name="promptForPassword">if set to <c>true</c> [prompt for password].</param>
    public static void ChangeOfflineSecurity(OfflineSecurity offlineSecurity, string offlinePassword, bool promptForPassword)
    {
      // The snapshot of connection strings and offline passwords is taken before the options
      // change and before ResetOfflinePassword runs, so the SavePassword calls at the end receive
      // the values as they were before the reset. Only data sources allowed ReadWrite take part.
      Kernel.UIService.ShowWaitProgress(MsgResources.ConfiguringOfflineDataSecuritySettings, () =>
      {
        var dataSources = DataSourceManager.DataSources.Where(p => AllowOffline(p, OfflineMode.ReadWrite)).Select(p => new { DataSource = p, ConnectionString = GetOfflineConnectionString(p), OfflinePassword = p.OfflinePassword }).ToList();

        // The new password is hashed before it is compared with the stored value, because the
        // options hold a hash, not the plain text. PromptForOfflineAccess is saved even when the
        // security mode and hash are unchanged.
        offlinePassword = EncryptionManager.CreateHash(offlinePassword);

        OptionManager.Options.PromptForOfflineAccess = promptForPassword;
        if (OptionManager.Options.OfflineSecurity != offlineSecurity ||
        StringUtils.FromSecureString(OptionManager.Options.OfflinePassword) != offlinePassword)
        {
          OptionManager.Options.OfflineSecurity = offlineSecurity;
          // Modes other than Password store the empty secure string, so switching away from
          // Password discards the previous hash.
          OptionManager.Options.OfflinePassword = (offlineSecurity == OfflineSecurity.Password ? StringUtils.ToSecureString(offlinePassword) : StringUtils.EmptySecureString);
        }
        OptionManager.SaveOptions();

        DataSourceManager.DataSources.ForEach(p => p.ResetOfflinePassword());
        dataSources.ForEach(p => p.DataSource.OfflineEngine.SavePassword(p.ConnectionString, p.OfflinePassword));
      });
    }

    /// <summary>
    /// Clears the current locale offline file content.
    /// </summary>
    public static void Clear(BaseConnectionDataSource dataSource = null, bool clearDataSourceCache = true)
    {
      if (dataSource == null)
        dataSource = ConnectionManager.DataSource;

      if (AllowOffline(dataSource, OfflineMode.ReadWrite) == false)
        return;

      dataSource.OfflineEngine.ClearEngine();
      if (clearDataSourceCache)
      {
        dataSource.ConnectionCacheID = null;
        dataSource.ConnectionCacheVersion = new byte[sizeof(ulong)];
      }
    }

    public static void ClearAllOfflineFiles()
    {
      Kernel.UIService.ShowWaitProgress(MsgResources.ClearingOfflineData, () =>
      {
        var dataSources = DataSourceManager.DataSources.Where(p => AllowOffline(p, OfflineMode.ReadWrite)).ToList();

        dataSources.ForEach(ClearOfflineFile);
      });
    }

    /// <summary>
    /// Returns true when there is nothing to clear (no data source or no file) or when the file was
    /// deleted. It returns false only after two IOException failures. Any other exception is
    /// reported and rethrown. Progress and errors go to report when one is given; otherwise they go
    /// to the log.
    /// </summary>
    public static bool ClearCache(BaseConnectionDataSource dataSource, Action<string> report = null)
    {
      if (dataSource == null)
        return true;

      LogManager.LogDebug($"Clearing cache for datasource {dataSource.Name} {dataSource.DataSourceType}");

      var offlineFile = GetOfflineFileName(dataSource.OfflineEngine);

      if (File.Exists(offlineFile) == false)
      {
        HandleReport($"File {offlineFile} doesn't exists.", report);
        return true;
      }

      int tryCountdown = 2;
      bool cleared = false;
      // Each attempt releases the engine's resources, then pauses and forces a collection and
      // finalization, giving objects that hold the file open a chance to close it before the
      // delete. An IOException consumes one of the two tries; on success the countdown is zeroed
      // and the engine is re-initialized.
      while (tryCountdown > 0)
      {
        try
        {
          dataSource.OfflineEngine.ReleaseResources();
          System.Threading.Thread.Sleep(100);
          GC.Collect();
          GC.WaitForPendingFinalizers();
          System.Threading.Thread.Sleep(100);

          dataSource.OfflineEngine.ClearOfflineFile();

          dataSource.OfflineEngine.ClearEngine();

          HandleReport("File deleted.", report);
            
          tryCountdown = 0;
          cleared = true;

          dataSource.OfflineEngine.Initialize(true);
        }
        catch (IOException ex)
        {
          HandleReport($"Unable to delete offline file {offlineFile}", report);
          HandleReport(ex, report);

          tryCountdown--;
        }
        catch (Exception ex)
        {
          HandleReport($"Unable to delete offline file {offlineFile}", report);
          HandleReport(ex, report);

          throw;
        }
      }

      // When both attempts fail, the options are saved before false is returned.
      if (!cleared)
      {
        OptionManager.SaveOptions(false);
        return false;
      }

      return true;
    }

    /// <summary>
    /// Clears the offline file.
    /// </summary>
    public static void ClearOfflineFile(BaseConnectionDataSource dataSource = null)
    {
      if (dataSource == null)
        dataSource = ConnectionManager.DataSource;

      dataSource.OfflineEngine.Initialize();
      if (dataSource.IsCustomOffline == false)
      {
        dataSource.OfflineEngine.ClearOfflineFile();
        dataSource.OfflineEngine.ClearEngine();
      }
    }

    /// <summary>
    /// Drains the queue on the calling thread behind a progress dialog, with waitUntilQueueIsEmpty
    /// set. Pending merges are written, and the queue is stopped once it is empty, which also ends
    /// the background consumer's loop.
    /// </summary>
    public static void Close()
    {
      Kernel.UIService.ShowWaitProgress(MsgResources.SavingOfflineFile, () => {
        OfflineManager.WaitForEndOfQueue(_offlineProcessQueue, true);
      });
    }

    /// <summary>
    /// Accepts the password when it matches the stored hash under the current scheme. It also
    /// accepts a match under the legacy scheme, and in that case replaces the stored hash with the
    /// current-scheme hash and saves the options, so later checks match on the first comparison.
    /// </summary>
    public static bool CompareAndMigrateOfflinePassword(System.Security.SecureString password)
    {
      var generatedPassword = EncryptionManager.CreateHash(StringUtils.FromSecureString(password));
      var currentOfflinePassword = StringUtils.FromSecureString(OptionManager.Options.OfflinePassword);

      // Check the current hash
      if (generatedPassword == currentOfflinePassword)
        return true;

      // Check the legacy hash
      if (EncryptionManager.CreateHashLegacy(StringUtils.FromSecureString(password)) == currentOfflinePassword)
      {
        // Migrate to the current hash, validated
        OptionManager.Options.OfflinePassword = StringUtils.ToSecureString(generatedPassword);
        OptionManager.SaveOptions();
        return true;
      }

      return false;
    }

    /// <summary>
    /// Ordinal and case-insensitive. Two nulls compare equal, but null and an empty string do not,
    /// which matters for the hash and cache ID checks in CheckSaveUserOverrides and
    /// CheckSavePrivateConnections.
    /// </summary>
    public static bool CompareCacheID(string originalId, string currentId)
    {
      return String.Equals(originalId, currentId, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Opens the diagnostic view for the configured engine type. The older OpenMCDF type has no
    /// case, so nothing is shown for it; the method returns true in every case.
    /// </summary>
    public static bool DiagnoseOfflineCache(BaseConnectionDataSource dataSource)
    {
      switch (OfflineManager.OfflineEngineType)
      {
        case OfflineEngineType.SQLite:
          Kernel.UIService.ShowDiagnoseSQLiteOfflineCache(dataSource, true);
          break;

        case OfflineEngineType.OpenMCDFv2:
          Kernel.UIService.ShowDiagnoseMCDFOfflineCache(dataSource);
          break;
      }
      return true;
    }

    /// <summary>
    /// Returns null when there is no offline file, no ReadWrite right, or no stored settings
    /// string. A settings string that fails to deserialize is logged and replaced by a fresh
    /// DataSourceSettings rather than being thrown.
    /// </summary>
    public static DataSourceSettings GetDataSourceSettings(BaseConnectionDataSource dataSource)
    {
      // For custom data source is impossible to retrived the settings in offline
      if (OfflineFileExists(dataSource.OfflineEngine) == false)
        return null;

      if (AllowOffline(dataSource, OfflineMode.ReadWrite) == false)
        return null;

      using (var sp = DebugStopwatchManager.Create(nameof(GetDataSourceSettings), true))
      {
        dataSource.OfflineEngine.Initialize();
        var dataSourceSettings = dataSource.OfflineEngine.GetDataSourceSettings();

        if (string.IsNullOrEmpty(dataSourceSettings))
          return null;

        try
        {
          return SerializationManager.LoadObjectFromString<DataSourceSettings>(dataSourceSettings);
        }
        catch (Exception ex)
        {
          LogManager.LogError(ex);

          // Don't want to break the runtime if the file structure changed
          return new DataSourceSettings();
        }
      }
    }

    /// <summary>
    /// Gets the offline engine.
    /// </summary>
    public static BaseOfflineEngine GetOfflineEngine(BaseConnectionDataSource dataSource)
    {
      if (dataSource == null)
        return null;
      
      lock (_globalLock)
      {
        BaseOfflineEngine offlineEngine;

        // one engine per offline file: the default repository (also named by an empty id) has the data source's own file
        var key = dataSource.ID + "AAA" + (RepositoryManager.IsDefault(dataSource.RepositoryID) ? string.Empty : dataSource.RepositoryID);
        if (_offlineEngines.ContainsKey(key))
        {
          offlineEngine = _offlineEngines[key];
          if (offlineEngine.DataSource != dataSource)
            offlineEngine.DataSource = dataSource;
          return offlineEngine;
        }

        switch (OfflineEngineType)
        {
          case OfflineEngineType.OpenMCDF:
            offlineEngine = new OpenMCDFOfflineEngine(dataSource);
            break;
          case OfflineEngineType.OpenMCDFv2:
            offlineEngine = new OpenMCDFv2OfflineEngine(dataSource);
            break;
          case OfflineEngineType.SQLite:
            offlineEngine = new SqLiteOfflineEngine(dataSource);
            break;
          default:
            offlineEngine = new OpenMCDFv2OfflineEngine(dataSource);
            break;
        }

        _offlineEngines.Add(key, offlineEngine);
        return offlineEngine;
      }
    }

    /// <summary>
    /// Returns an empty array, not null, when the repositories file does not exist, so callers can
    /// enumerate the result directly.
    /// </summary>
    public static RepositoryEntity[] GetOfflineRepositories()
    {
      string fileName = FileManager.RepositoriesFileName;
      if (File.Exists(fileName) == false)
        return new RepositoryEntity[0];

      return (RepositoryEntity[])SerializationManager.LoadObjectFromFile(fileName, typeof(RepositoryEntity[]));
    }

    public static Connection[] GetSecureConnectionGroups()
    {
      return ConnectionManager.Connections.Where(p => p.IsSecureGroup).ToArray();
    }

    /// <summary>
    /// Both early returns happen before the try block, so they skip the connection refresh in the
    /// finally. Any path that reaches the try refreshes the connections and toolbar when refresh is
    /// true, including cancellation and a failed password validation, where IsOffline stays
    /// unchanged.
    /// </summary>
    public static void GoOffline(BaseConnectionDataSource dataSource, bool refresh = true)
    {
      if (IsEnabledSupported == false)
        return;

      if (dataSource == null)
        return;

      if (AllowOffline(dataSource, OfflineMode.ReadOnly) == false)
        return;

      try
      {
        // ex: from custom automation by example, trying to cross the security layer while already in connecting sequence
        if (dataSource.IsGoingOnline)
        {
          dataSource.IsOffline = true;
          // Forcing refresh here makes the finally block reload connections even when the caller
          // passed false, because the offline flag has just changed.
          refresh = true;
          return;
        }

        // The user gets three tries. Three wrong passwords leave counter at 3, and a cancel exits
        // at once; both cancel the offline session and log off. A correct second try breaks out
        // with counter 1, so the counter == 3 check passes it.
        int counter = 0;
        if (OptionManager.Options.OfflineSecurity == OfflineSecurity.Password && OptionManager.Options.PromptForOfflineAccess)
        {
          do
          {
            var r = Kernel.UIService.ShowOfflinePassword(String.Empty, false);
            if (r.Canceled)
            {
              OfflineCanceled();
              return;
            }

            if (CompareAndMigrateOfflinePassword(StringUtils.ToSecureString(r.Password)))
              break;

            counter++;
          } while (counter < 3);

          if (counter == 3)
          {
            OfflineCanceled();
            return;
          }
        }

        // Data sources that can validate an offline password need their settings loaded from the
        // offline file first, and then check it against the security info stored in that file.
        if (dataSource.Security.IsOfflinePasswordValidationSupported)
        {
          ConnectionManager.LoadDataSourceSettingsFromOfflineIfNotYetLoaded();

          if (dataSource.Security.ValidateOfflinePassword(GetOfflineSecurityInfo(dataSource)) == false)
            return;
        }

        dataSource.IsOffline = true;
      }
      finally
      {
        if (refresh)
        {
          var res = Kernel.ConnectionService.RefreshConnections();
          Kernel.UIService.RefreshNavigationToolbar();
        }
      }
    }

    /// <summary>
    /// Offers to go offline only when the data source is online, supported for offline use, and
    /// either cannot ping or fails the ping. It returns true once GoOffline has been called, or
    /// whenever the manager was already offline.
    /// </summary>
    public static bool GoOfflineFromException()
    {
      if (IsOffline == false)
      {
        if (ConnectionManager.DataSource != null)
        {
          if (IsSupported)
          {
            if (ConnectionManager.DataSource.SupportPingOnline == false || ConnectionManager.DataSource.PingOnline() == false)
            {
              if (Kernel.UIService.ShowConfirmationMessage(MsgResources.UnableToConnectGoOffline) == true)
              {
                GoOffline(ConnectionManager.DataSource);
                return true;
              }
            }
          }
        }
      }

      if (IsOffline)
        return true;

      return false;
    }

    /// <summary>
    /// Reads and writes the offline flag through the engine's DataSource, the instance
    /// GetOfflineEngine last bound to it. Clearing IsOffline before SaveOfflineChangesToOffline
    /// matters, because that method returns early while still offline. IsGoingOnline is set first
    /// so that a concurrent GoOffline only marks the data source offline.
    /// </summary>
    public static void GoOnline()
    {
      var ds = ConnectionManager.DataSource;
      if (ds == null)
        return;

      if (ds.OfflineEngine.DataSource.IsOffline == false)
        return;

      if (DataSourceManager.IsDataSourceOnline(ds) == false)
      {
        Kernel.UIService.ShowErrorMessage(MsgResources.TheDataSourceIsOffline);
        return;
      }

      ds.IsGoingOnline = true;
      ds.UserCancelled = false;

      ds.OfflineEngine.DataSource.IsOffline = false;

      SaveOfflineChangesToOffline(ds.OfflineEngine.GetOfflineEdits());
    }

    /// <summary>
    /// Returns true for custom-offline data sources without reading anything. It returns false when
    /// no security info exists or when the cache is expired, and an expired cache has its offline
    /// file cleared. The debug block only logs; the offline hash is reported as set or none, never
    /// as its value.
    /// </summary>
    public static bool LoadSecurity(BaseConnectionDataSource dataSource)
    {
      if (dataSource == null)
        return false;

      if (dataSource.IsCustomOffline)
        return true;

      var info = GetOfflineSecurityInfo(dataSource);
      if (info == null)
      {
        if (OptionManager.Options.IsDebugLevel(DebugLevel.OfflineManager))
          ProfileManager.LogDebug("Security info not found", ProfilerLevel.OfflineManager);

        return false;
      }

      if (OptionManager.Options.IsDebugLevel(DebugLevel.OfflineManager))
      {

        ProfileManager.LogDebug(DebugStopwatchManager.IndentMessage("SecurityValues"), ProfilerLevel.OfflineManager);
        ProfileManager.LogDebug(DebugStopwatchManager.IndentMessage("SecurityValues"), ProfilerLevel.OfflineManager);

        ProfileManager.LogDebug(DebugStopwatchManager.IndentMessage($"CanAdd:{info.CanAdd}"), ProfilerLevel.OfflineManager);
        ProfileManager.LogDebug(DebugStopwatchManager.IndentMessage($"CanDelete:{info.CanDelete}"), ProfilerLevel.OfflineManager);
        ProfileManager.LogDebug(DebugStopwatchManager.IndentMessage($"CanEdit:{info.CanEdit}"), ProfilerLevel.OfflineManager);

        ProfileManager.LogDebug(DebugStopwatchManager.IndentMessage("GroupInfos"), ProfilerLevel.OfflineManager);

        info.GroupInfos.ForEach(p => ProfileManager.LogDebug(DebugStopwatchManager.IndentMessage($"SecurityValue:{p}"), ProfilerLevel.OfflineManager));

        ProfileManager.LogDebug(DebugStopwatchManager.IndentMessage($"IsAdministrator:{info.IsAdministrator}"), ProfilerLevel.OfflineManager);
        var offlineHashState = string.IsNullOrEmpty(info.OfflineHash) ? "(none)" : "(set)";
        ProfileManager.LogDebug(DebugStopwatchManager.IndentMessage($"OfflineHash:{offlineHashState}"), ProfilerLevel.OfflineManager);
        ProfileManager.LogDebug(DebugStopwatchManager.IndentMessage($"OfflineUser:{info.OfflineUser}"), ProfilerLevel.OfflineManager);

        ProfileManager.LogDebug(DebugStopwatchManager.IndentMessage("SecurityValues"), ProfilerLevel.OfflineManager);

        info.SecurityValues.ForEach(p => ProfileManager.LogDebug(DebugStopwatchManager.IndentMessage($"SecurityValue:{p}"), ProfilerLevel.OfflineManager));

        ProfileManager.LogDebug(DebugStopwatchManager.IndentMessage($"UserInfoID:{info.UserInfoID}"), ProfilerLevel.OfflineManager);
        ProfileManager.LogDebug(DebugStopwatchManager.IndentMessage($"UserOverrideString:{info.UserOverrideString}"), ProfilerLevel.OfflineManager);

        ProfileManager.LogDebug(DebugStopwatchManager.IndentMessage("SecurityValues"), ProfilerLevel.OfflineManager);
      }

      // The flag is reset in a finally, so an exception in SetOfflineSecurityInfo cannot leave
      // SetUserOverrides permanently disabled.
      _settingsByPassSecurity = true;
      try
      {

        SecurityManager.SetOfflineSecurityInfo(info);
      }
      finally
      {
        _settingsByPassSecurity = false;
      }

      if (dataSource.OfflineEngine.IsExpired)
      {
        ClearOfflineFile(dataSource);
        return false;
      }

      return true;
    }

    /// <summary>
    /// Each Log method records an event only when offline use is at least ReadOnly. The event is
    /// converted to OfflineData and written to its own encrypted file, which ProcessOfflineData
    /// later replays into the log.
    /// </summary>
    public static void LogConnectionClosed(LogConnectionClosedInfo logConnectionClosedInfo)
    {
      if (OfflineManager.AllowOffline(OfflineMode.ReadOnly) == false)
        return;

      AddOfflineData(ToOfflineData(logConnectionClosedInfo));
    }

    public static void LogConnectionInformation(Connection connection, string dataSourceID, string message)
    {
      if (OfflineManager.AllowOffline(OfflineMode.ReadOnly) == false)
        return;

      AddOfflineData(ToOfflineData(LogConnectionInfoType.ConnectionInformation, connection, dataSourceID, message));
    }

    public static void LogConnectionOpened(LogConnectionOpenedInfo logConnectionOpenedInfo)
    {
      if (OfflineManager.AllowOffline(OfflineMode.ReadOnly) == false)
        return;

      AddOfflineData(ToOfflineData(logConnectionOpenedInfo));
    }

    public static void LogCredentialsSentToPlugin(LogCredentialsSentToPluginInfo logCredentialsSentToPluginInfo)
    {
      if (OfflineManager.AllowOffline(OfflineMode.ReadOnly) == false)
        return;

      AddOfflineData(ToOfflineData(logCredentialsSentToPluginInfo));
    }

    public static void LogMacroScriptToolExecution(LogMacroScriptToolExecutionInfo logMacroScriptToolExecutionInfo)
    {
      if (OfflineManager.AllowOffline(OfflineMode.ReadOnly) == false)
        return;

      AddOfflineData(ToOfflineData(logMacroScriptToolExecutionInfo));
    }

    public static void LogVPNClosed(LogVPNClosedInfo logVpnClosedInfo)
    {
      if (OfflineManager.AllowOffline(OfflineMode.ReadOnly) == false)
        return;

      AddOfflineData(ToOfflineData(logVpnClosedInfo));
    }

    public static void LogVPNOpened(LogVPNOpenedInfo logVpnOpenedInfo)
    {
      if (OfflineManager.AllowOffline(OfflineMode.ReadOnly) == false)
        return;

      AddOfflineData(ToOfflineData(logVpnOpenedInfo));
    }

    /// <summary>
    /// Merge the specified connection to the existing cache.
    /// </summary>
    /// <param name="connection">The connection.</param>
    /// <param name="dataSource"></param>
    public static void Merge(Connection connection, BaseConnectionDataSource dataSource = null)
    {
      if (connection == null)
        return;

      if (dataSource == null)
        dataSource = ConnectionManager.DataSource;

      if (dataSource.IsCustomOffline)
        return;

      if (AllowOffline(dataSource, OfflineMode.ReadWrite) == false)
        return;

      dataSource.OfflineEngine.Initialize();
      connection = connection.Copy();

      var offlineData = new BlockingCollectionItem()
      {
        Connection = connection,
        DataSource = dataSource,
        OfflineActionType = OfflineActionType.Merge
      };

      _offlineProcessQueue.Enqueue(offlineData);
    }

    public static bool OfflineFileExists(BaseOfflineEngine offlineEngine)
    {
      return (File.Exists(GetOfflineFileName(offlineEngine)));
    }

    /// <summary>
    /// Returns 0 both for a missing data source and for one without ReadWrite rights, so 0 does not
    /// by itself mean the file is empty.
    /// </summary>
    public static long OfflineFileSize(BaseConnectionDataSource dataSource)
    {
      if (dataSource == null)
        return 0;

      if (AllowOffline(dataSource, OfflineMode.ReadWrite) == false)
        return 0;

      return FileUtils.GetFileSize(GetOfflineFileName(dataSource.OfflineEngine));
    }

    /// <summary>
    /// A ReadOnly right is enough. An existing offline file makes the mode available; without a
    /// file, only a custom-offline data source that reports its own availability qualifies.
    /// </summary>
    public static bool OfflineModeAvailable(BaseConnectionDataSource dataSource)
    {
      if (dataSource == null)
        return false;

      if (AllowOffline(dataSource, OfflineMode.ReadOnly) == false)
        return false;

      if (!OfflineFileExists(dataSource.OfflineEngine))
      {
        if (dataSource.IsCustomOffline)
          return dataSource.IsCustomOfflineModeAvailable;

        return false;
      }

      return true;
    }

    /// <summary>
    /// Returns an empty array when there is no data source, no ReadWrite right, no non-custom
    /// offline file, or no loadable offline security. Clear always runs before loading, so the data
    /// source's cache ID and version come only from what the engine loaded at the end.
    /// </summary>
    public static IEnumerable<Connection> PreloadConnections(BaseConnectionDataSource dataSource)
    {
      if (dataSource == null)
        return new Connection[0];

      if (AllowOffline(dataSource, OfflineMode.ReadWrite) == false)
        return new Connection[0];

      if (!OfflineFileExists(dataSource.OfflineEngine))
      {
        if (!dataSource.IsCustomOffline)
        {
          Clear(dataSource);
          return new Connection[0];
        }
      }

      Clear(dataSource);

      if (!SecurityManager.LoadOfflineSecurity())
        return new Connection[0];

      dataSource.OfflineEngine.Initialize();

      IEnumerable<Connection> connections = dataSource.OfflineEngine.LoadConnectionsFromOfflineFile();

      dataSource.ConnectionCacheVersion = dataSource.OfflineEngine.Version;
      dataSource.ConnectionCacheID = dataSource.OfflineEngine.CacheID.ToString();

      return connections;
    }

    /// <summary>
    /// Replays every queued log file in turn. A file that throws is logged and deleted so that it
    /// cannot block the files after it on every later run.
    /// </summary>
    public static void ProcessOfflineData()
    {
      if (OfflineManager.AllowOffline(OfflineMode.ReadOnly) == false)
        return;

      var names = FileManager.GetOfflineDataFileNames();
      foreach (string name in names)
      {
        try
        {
          ProcessOfflineData(name);
        }
        catch (Exception ex)
        {
          LogManager.LogDebug(ex);

          LogManager.LogDebug($"Logging fails > Removing [{name}] of the serialized queue", DebugLevel.General);
          RemoveOfflineDataFromDisk(name);
        }
      }
    }

    public static void RemoveConnection(BaseConnectionDataSource dataSource, Connection connection)
    {
      if (dataSource == null)
        return;

      dataSource.OfflineEngine.Remove(connection);
    }
    
    /// <summary>
    /// Unlike Clear, this ignores the offline mode checks. It deletes the file only if it exists,
    /// passing false as ClearOfflineFile does inside AllowOffline, and always clears the engine.
    /// </summary>
    public static void Reset(BaseConnectionDataSource dataSource)
    {
      if (OfflineFileExists(dataSource.OfflineEngine))
      {
        dataSource.OfflineEngine.ClearOfflineFile(false);
      }
      dataSource.OfflineEngine.ClearEngine();
    }

    /// <summary>
    /// Restores the engine to the snapshot SaveOfflineChangesToOffline took before syncing. Changes
    /// are rolled back only when a list is given; the version, private vault values and user
    /// overrides are always reset to the passed values.
    /// </summary>
    public static void RevertChanges(BaseOfflineEngine offlineEngine, List<OfflineChange> changes, byte[] version, string privateConnections, string privateVaultCacheID, string privateVaultCacheIDOriginal, string userOverrides, string userOverridesHash, string userOverridesHashOriginal)
    {
      if (offlineEngine == null)
        return;

      if (changes != null)
        offlineEngine.RollbackChanges(changes);

      offlineEngine.SetVersion(version);

      offlineEngine.SetPrivateVault(privateConnections, privateVaultCacheID, privateVaultCacheIDOriginal);

      offlineEngine.SetUserOverrides(userOverrides, userOverridesHash, userOverridesHashOriginal);
    }

    /// <summary>
    /// Writes the cache on a thread-pool thread so the caller does not wait.
    /// SaveOfflineEngineWorker repeats the mode and data source checks there, because the state can
    /// change before it runs.
    /// </summary>
    public static void Save(BaseConnectionDataSource dataSource)
    {
      if (IsEnabledSupported == false)
        return;

      ThreadPool.QueueUserWorkItem(SaveOfflineEngineWorker, dataSource);
    }

    /// <summary>
    /// A null array is saved as an empty one, so GetOfflineRepositories later reads back an empty
    /// array.
    /// </summary>
    public static void SaveOfflineRepositories(RepositoryEntity[] entities)
    {
      if (entities == null)
        entities = new RepositoryEntity[0];

      SerializationManager.SaveObjectToFile(FileManager.RepositoriesFileName, entities);
    }

    /// <summary>
    /// While offline, a fresh random cache ID makes PrivateConnectionCacheID differ from
    /// PrivateConnectionCacheIDOriginal, and that difference is what CheckSavePrivateConnections
    /// reads as an offline change. While online, both are set to the server's ID, so they compare
    /// equal.
    /// </summary>
    public static void SetPrivateConnections(string content, string cacheId)
    {
      var dataSource = ConnectionManager.DataSource;
      if (dataSource == null)
        return;

      if (AllowOffline(OfflineMode.ReadWrite))
      {
        dataSource.OfflineEngine.PrivateConnections = content;

        if (IsOffline)
        {
          dataSource.OfflineEngine.PrivateConnectionCacheID = Guid.NewGuid().ToString();
        }
        else
        {
          dataSource.OfflineEngine.PrivateConnectionCacheID = cacheId;
          dataSource.OfflineEngine.PrivateConnectionCacheIDOriginal = cacheId;
        }
      }
    }

    /// <summary>
    /// Offline edits update only UserOverridesHash, while online updates set both the hash and the
    /// original to the same value, so a mismatch marks offline changes for CheckSaveUserOverrides.
    /// Online calls are ignored while such offline changes are pending, so they are not overwritten
    /// before the sync. Empty content stores empty hashes instead of hashing.
    /// </summary>
    public static void SetUserOverrides(string content)
    {
      if (_settingsByPassSecurity)
        return;

      var offlineEngine = CurrentOfflineEngine;
      if (offlineEngine == null)
        return;

      if (IsOffline == false)
      {
        if (offlineEngine.HasOfflineUserSpecificSettingsChanges)
          return;
      }

      if (AllowOffline(OfflineMode.ReadWrite))
      {
        offlineEngine.UserOverrides = content;

        if (string.IsNullOrEmpty(content))
        {
          offlineEngine.UserOverridesHash = string.Empty;

          if (!IsOffline)
            offlineEngine.UserOverridesHashOriginal = string.Empty;
        }
        else
        {
          var hash = StringUtils.GetHashCode32(content).ToString();
          offlineEngine.UserOverridesHash = hash;

          if (!IsOffline)
            offlineEngine.UserOverridesHashOriginal = hash;
        }
      }
    }
    
    /// <summary>
    /// Updates the offline datasource settings.
    /// </summary>
    public static void UpdateCurrentOfflineDatasourceSettings()
    {
      var currentOfflineEngine = CurrentOfflineEngine;
      if (currentOfflineEngine == null)
        return;

      currentOfflineEngine.UpdateDataSourceSettings();
    }

    #region Private

    /// <summary>
    /// For the current data source the mode is recomputed, cached, and the offline file is cleared
    /// when the mode is None. Other data sources use the cached mode or fall back to their own
    /// check. Every flag of the requested mode must be present; a mode that holds only some of them
    /// fails.
    /// </summary>
    internal static bool AllowOffline(BaseConnectionDataSource dataSource, OfflineMode mode = OfflineMode.ReadWrite)
    {
      if (dataSource == null)
        return false;

      OfflineMode offlineMode;

      if(dataSource == ConnectionManager.DataSource)
      {
        offlineMode = OfflineMode;

        // For future offline queries no need to
        // parse/evaluate multiple time the current state
        lock (_dataSourceLastModeLock)
          _dataSourceLastMode.AddOrUpdate(dataSource, offlineMode);

        if (offlineMode == OfflineMode.None)
          dataSource.OfflineEngine.ClearOfflineFile(false);

        return (offlineMode & mode) == mode;
      }

      lock (_dataSourceLastModeLock)
      {
        if (_dataSourceLastMode.ContainsKey(dataSource))
          return (_dataSourceLastMode[dataSource] & mode) == mode;
      }
      
      return dataSource.AllowOffline(mode);
    }

    internal static string GetOfflineConnectionString(BaseConnectionDataSource dataSource)
    {
      if (dataSource == null)
        return null;

      return dataSource.OfflineEngine.ConnectionString;
    }

    /// <summary>
    /// Returns null, not an empty list, for a missing data source. SaveOfflineChangesToOffline
    /// treats null as an empty list.
    /// </summary>
    internal static List<OfflineChange> GetOfflineEdits(BaseConnectionDataSource dataSource)
    {
      if (dataSource == null)
        return null;

      using (var sp = DebugStopwatchManager.Create(nameof(GetOfflineEdits), true))
      {
        return dataSource.OfflineEngine.GetOfflineEdits();
      }
    }

    /// <summary>
    /// Messages go to the report callback when one is given. Otherwise exceptions go to the silent
    /// error log and strings to the info log. Null exceptions and empty strings are ignored.
    /// </summary>
    internal static void HandleReport(Exception ex, Action<string> report = null)
    {
      if (ex == null)
        return;

      if (report == null)
      {
        LogManager.LogSilentError(ex);
        return;
      }

      report(ex.Message);
    }

    internal static void HandleReport(string msg, Action<string> report = null)
    {
      if (String.IsNullOrEmpty(msg))
        return;

      if (report == null)
      {
        LogManager.LogInfo(msg);
        return;
      }

      report(msg);
    }

    internal static string GetOfflineFileName(BaseConnectionDataSource dataSource)
    {
      if (dataSource == null)
        return null;

      return GetOfflineFileName(dataSource.OfflineEngine);
    }

    internal static string GetOfflineFileName(BaseOfflineEngine offlineEngine)
    {
      return offlineEngine.OfflineFileName;
    }

    /// <summary>
    /// Round-trips the engine's stored settings. It deserializes them, sets SecurityProviderName to
    /// the given string, and writes the serialized result back under the DataSourceSettingsString
    /// property.
    /// </summary>
    internal static void CheckSaveOfflineConnectionEdits(BaseConnectionDataSource dataSource, string connectionString)
    {
      BaseOfflineEngine offlineEngine = GetOfflineEngine(dataSource);

      var ds = SerializationManager.LoadObjectFromString<DataSourceSettings>(offlineEngine.GetDataSourceSettings());
      ds.SecurityProviderName = connectionString;
      offlineEngine.SetProperty("DataSourceSettingsString", SerializationManager.SaveObjectToString(ds));
    }

    /// <summary>
    /// Saves the offline connection edits.
    /// </summary>
    /// <param name="offlineChanges">The offline changes.</param>
    /// <param name="refreshConnections">if set to <c>true</c> [refresh connections].</param>
    /// <returns></returns>
    internal static bool SaveOfflineChangesToOffline(List<OfflineChange> offlineChanges, bool refreshConnections = false)
    {
      if (offlineChanges == null)
        offlineChanges = new List<OfflineChange>();

      if (IsSyncingChanges)
        return true;

      var currentOfflineEngine = CurrentOfflineEngine;
      bool callRefreshConnection = true;

      if (AllowOfflineEdit == false)
      {
        try
        {
          Kernel.UIService.RefreshDataSources();
        }
        catch (Exception ex)
        {
          if (ex is GoOfflineException || ex is UserCancelConnectionException)
          {
            ConnectionManager.IsReady = true;
            currentOfflineEngine.DataSource.IsOffline = true;
            Kernel.UIService.RefreshDataSources();
            return true;
          }

          throw;
        }
       
        return true;
      }

      IsSyncingChanges = true;
      callRefreshConnection = true;
      try
      {
        // Snapshot of the engine state taken before RefreshConnections, so RevertChanges can
        // restore it when the user declines. It also supplies the offline values that
        // CheckSaveUserOverrides and CheckSavePrivateConnections compare against the originals.
        var connectionVersionBackup = currentOfflineEngine.Version;
        var privateConnections = currentOfflineEngine.PrivateConnections;
        var privateConnCache = currentOfflineEngine.PrivateConnectionCacheID;
        var privateCOnnCacheOriginal = currentOfflineEngine.PrivateConnectionCacheIDOriginal;
        var userOverrides = currentOfflineEngine.UserOverrides;
        var userOverridesHash = currentOfflineEngine.UserOverridesHash;
        var userOverridesHashOriginal = currentOfflineEngine.UserOverridesHashOriginal;

        if (!refreshConnections)
          ConnectionManager.RefreshConnections();

        // The data source may have gone offline again during the refresh; the edits then stay
        // cached for a later attempt.
        if (IsOffline)
          return true;

        var connections = ConnectionManager.Connections;

        if (offlineChanges.Count > 0)
        {
          // Each change that has an offline connection is paired with the live connection that has
          // the same ID, or with null, so the sync dialog can show both sides.
          var connectionMonitoring = offlineChanges.Where(change => change.Offline != null).ForEach(change =>
          {
            change.Live = connections.FirstOrDefault(c => c.ID == change.Offline.ID);
          });

          // If false just clear the cache and act as if it is online
          if (!Kernel.UIService.ShowSyncOfflineChanges(offlineChanges, refreshConnections))
          {
            // When the caller refreshes connections itself, declining falls back to GoOffline, and
            // failing to get offline throws UserCancelConnectionException, which the catch turns
            // into a cleared cache. Otherwise the data source is only marked offline again.
            if (refreshConnections)
            {
              GoOffline(currentOfflineEngine.DataSource);
              if (!IsOffline)
                throw new UserCancelConnectionException();
            }
            else
            {
              currentOfflineEngine.DataSource.IsOffline = true;
            }

            RevertChanges(currentOfflineEngine, offlineChanges, connectionVersionBackup, privateConnections, privateConnCache, privateCOnnCacheOriginal, userOverrides, userOverridesHash, userOverridesHashOriginal);

            return false;
          }

          // Accepted changes are applied and rejected ones are undone. The count is the total
          // number of entries that threw in either pass; for example, 1 failed accept plus 2
          // failed rejections shows 3 in a single message.
          var count = SaveOfflineChanges(offlineChanges);

          count += SaveOfflineConnectionDeletion(offlineChanges);

          if (count > 0)
            Kernel.UIService.ShowErrorMessage(string.Format(MsgResources.XOfflineEditsFailedToSyncViewTheApplicationLogForMoreInformation, count));
        }

        // Losing even ReadOnly rights during the sync leaves the overrides, private vault and
        // cache markers untouched.
        if (AllowOffline(currentOfflineEngine.DataSource, OfflineMode.ReadOnly) == false)
        {
          return true;
        }

        CheckSaveUserOverrides(currentOfflineEngine, userOverridesHashOriginal, userOverridesHash, userOverrides);

        CheckSavePrivateConnections(privateCOnnCacheOriginal, privateConnCache, privateConnections);

        // If nothing is done, still updated to the last version knows so we prevent to merge the same stuff every session open
        if (currentOfflineEngine.Version != null)
          currentOfflineEngine.DataSource.ConnectionCacheVersion = currentOfflineEngine.Version;

        // If nothing is done to the states still reset to the current data cached (useful for brand new state)
        if(currentOfflineEngine.CacheID != Guid.Empty)
          currentOfflineEngine.DataSource.ConnectionCacheID = currentOfflineEngine.CacheID.ToString();

        return true;
      }
      catch (UserCancelConnectionException)
      {
        // A cancelled connection discards the current offline cache and skips the connection
        // refresh in the finally, because the exception propagates to the caller.
        Clear();
        callRefreshConnection = false;
        throw;
      }
      finally
      {
        if (Kernel.UIService != null)
        {
          Kernel.UIService.RefreshDataSources();
          if (callRefreshConnection)
          {
            var res = Kernel.ConnectionService.RefreshConnections();
          }
        }

        IsSyncingChanges = false;
      }
    }

    /// <summary>
    /// Prefers the security info stored in the engine. When that is present, any legacy encrypted
    /// user info file is deleted and the engine's user overrides are attached. Otherwise the legacy
    /// file is read, and a custom security found there loses drag-and-drop and import. Any
    /// exception yields null.
    /// </summary>
    private static SecurityInfo GetOfflineSecurityInfo(BaseConnectionDataSource dataSource)
    {
      if (dataSource == null)
        return null;

      try
      {
        var offlineEngine = dataSource.OfflineEngine;
        var securityInfo = SerializationManager.LoadObjectFromString<SecurityInfo>(offlineEngine.SecurityInfo);

        // Try migration of the legacy user info file
        var filePath = FileManager.GetOfflineUserInfoFileName(dataSource);
        if (securityInfo != null)
        {
          if (File.Exists(filePath))
            RemoveOfflineDataFromDisk(filePath);

          securityInfo.UserOverrideString = offlineEngine.UserOverrides;
          return securityInfo;
        }

        if (!File.Exists(filePath))
          return null;

        securityInfo = EncryptionManager.LoadObjectFromEncryptedFile<SecurityInfo>(filePath);
        if (securityInfo == null)
          return null;

        if (securityInfo.CustomSecurity != null)
        {
          ((BaseCustomSecurity)securityInfo.CustomSecurity).AllowDragAndDrop = false;
          ((BaseCustomSecurity)securityInfo.CustomSecurity).CanImport = false;
        }

        return securityInfo;
      }
      catch (Exception ex)
      {
        LogManager.LogDebug(ex);
        return null;
      }
    }

    /// <summary>
    /// Rebuilds the connection from the original data the engine recorded for it, using
    /// DatabaseConnectionInformation to deserialize it. It returns null when either argument is
    /// null or when no original data exists.
    /// </summary>
    private static Connection GetOriginalConnection(Connection connection, BaseConnectionDataSource dataSource)
    {
      if (dataSource == null)
        return null;

      if (connection == null)
        return null;

      string data = dataSource.OfflineEngine.GetOriginalData(connection);

      if (string.IsNullOrEmpty(data))
        return null;

      var infoTmp = new DatabaseConnectionInformation()
      {
        Data = data
      };

      infoTmp.DeserializeData();
      return infoTmp.Connection;
    }

    /// <summary>
    /// True means the save must stop: the given data source is no longer the current one.
    /// SaveOfflineEngineWorker checks this before each stage because the current data source can
    /// change while it runs on a thread-pool thread.
    /// </summary>
    private static bool IsSecurityProviderOffline(BaseConnectionDataSource dataSource)
    {
      if (dataSource != ConnectionManager.DataSource)
      {
        LogManager.LogDebug(DebugStopwatchManager.IndentMessage("Data source changed, offline save skipped"));
        return true;
      }

      return false;
    }

    /// <summary>
    /// Undoes a started offline session: resets the cache markers to the minimum version and no ID,
    /// unloads the engine, clears the current cache and logs off. It does nothing when there is no
    /// current engine.
    /// </summary>
    private static void OfflineCanceled()
    {
      var currentOfflineEngine = CurrentOfflineEngine;
      if (currentOfflineEngine == null)
        return;

      if (currentOfflineEngine.DataSource != null)
      {
        currentOfflineEngine.DataSource.ConnectionCacheVersion = BaseConnectionDataSource.MinVersion;
        currentOfflineEngine.DataSource.ConnectionCacheID = null;
      }

      currentOfflineEngine.OfflineUnloaded();
      Clear();
      ConnectionManager.Logoff();
    }

    /// <summary>
    /// Runs on the thread pool for the manager's lifetime. An exception is logged and the loop
    /// re-enters WaitForEndOfQueue, so a failing batch does not stop later merges. It ends only
    /// when WaitForEndOfQueue returns, which happens once the queue is stopped.
    /// </summary>
    private static void ProcessOfflineDataQueuePerEvents(object stateInfo)
    {
      bool success = false;
      while (success == false)
      {
        try
        {
          Thread.CurrentThread.Priority = ThreadPriority.Lowest;
          WaitForEndOfQueue(stateInfo as BlockingQueue<BlockingCollectionItem>);
          success = true;
        }
        catch (Exception ex)
        {
          LogManager.LogError(ex);
        }
      }
    }

    /// <summary>
    /// Applies each accepted change to the live data source and returns how many threw.
    /// OfflineAction is set to None before the change is applied and restored if it throws, so a
    /// failed entry keeps its pending action. Edits are also written back into the engine's cache.
    /// </summary>
    private static int SaveOfflineChanges(IEnumerable<OfflineChange> offlineChanges)
    {
      if (offlineChanges == null)
        return 0;

      var currentOfflineEngine = CurrentOfflineEngine;
      if (currentOfflineEngine == null)
        return 0;

      int failures = 0;
      offlineChanges.Where(change => change.Accept == true).ToList().ForEach(offlineChange =>
      {
        var connection = offlineChange.Offline;
        var offlineAction = connection.OfflineAction;
        try
        {
          // applied online, the entry is no longer an offline change (it stays one if applying it fails)
          connection.OfflineAction = OfflineAction.None;
          switch (offlineAction)
          {
            case OfflineAction.Delete:
              bool res = ConnectionManager.DeleteConnection(currentOfflineEngine.DataSource, connection);
              break;

            case OfflineAction.Add:
              ConnectionManager.AddConnection(currentOfflineEngine.DataSource, connection);
              break;

            case OfflineAction.Edit:
              ConnectionManager.SaveConnection(currentOfflineEngine.DataSource, connection);
              currentOfflineEngine.Add(new List<Connection> { connection });
              break;

            default:
              break;
          }
        }
        catch (Exception ex)
        {
          connection.OfflineAction = offlineAction;
          failures++;
          LogManager.LogInfo($"ID {connection.ID} OfflineAction {connection.OfflineAction} Connection {connection}");
          LogManager.LogSilentError(ex);
        }
      });

      return failures;
    }

    /// <summary>
    /// Undoes each change the user did not accept and returns the failure count. A rejected Add is
    /// removed both from the connection list by ID and from the engine. A rejected Delete or Edit
    /// passes the original connection, rebuilt from the engine's stored data, to DeleteConnections
    /// with the flag set to true.
    /// </summary>
    private static int SaveOfflineConnectionDeletion(IEnumerable<OfflineChange> offlineChanges)
    {
      if (offlineChanges == null)
        return 0;

      var currentOfflineEngine = CurrentOfflineEngine;
      if (currentOfflineEngine == null)
        return 0;

      int failures = 0;
      offlineChanges.Where(change => change.Accept != true).ToList().ForEach(offlineChange =>
      {
        var connection = offlineChange.Offline;
        try
        {
          switch (connection.OfflineAction)
          {
            case OfflineAction.Delete:
              //Get original connection
              ConnectionManager.DeleteConnections(currentOfflineEngine.DataSource, new Connection[] { GetOriginalConnection(connection, currentOfflineEngine.DataSource) }, true);
              break;

            case OfflineAction.Add:
              ConnectionManager.DeleteConnections(connection.ID);
              currentOfflineEngine.Remove(connection);
              break;

            case OfflineAction.Edit:
              ConnectionManager.DeleteConnections(currentOfflineEngine.DataSource, new Connection[] { GetOriginalConnection(connection, currentOfflineEngine.DataSource) }, true);
              break;

            default:
              break;
          }
        }
        catch (Exception ex)
        {
          failures++;
          LogManager.LogInfo($"ID {connection.ID} OfflineAction {connection.OfflineAction} Connection {connection}");
          LogManager.LogSilentError(ex);
        }
      });

      return failures;
    }

    private static void RemoveOfflineDataFromDisk(string name)
    {
      File.Delete(name);
    }

    /// <summary>
    /// Decrypts one queued log file and sends it to the matching LogManager method. Several calls
    /// pass false as their last argument. The file is deleted only after logging succeeds; a file
    /// that loads as null is returned from early and stays on disk.
    /// </summary>
    private static void ProcessOfflineData(string path)
    {
      OfflineData offlineData = EncryptionManager.LoadObjectFromEncryptedFile<OfflineData>(path);
      
      if (offlineData == null)
        return;

      switch (offlineData.LogType)
      {
        case LogConnectionInfoType.ConnectionClosed:
          LogManager.LogConnectionClosed(ToLogConnectionClosedInfo(offlineData), false);
          break;

        case LogConnectionInfoType.ConnectionOpened:
          LogManager.LogConnectionOpened(ToLogConnectionOpenedInfo(offlineData), false);
          break;

        case LogConnectionInfoType.VPNClosed:
          LogManager.LogVPNClosed(ToLogVPNClosedInfo(offlineData));
          break;

        case LogConnectionInfoType.VPNOpened:
          LogManager.LogVPNOpened(ToLogVPNOpenedInfo(offlineData));
          break;

        case LogConnectionInfoType.MacroScriptToolExecution:
          LogManager.LogMacroScriptToolExecution(ToLogMacroScriptToolExecution(offlineData));
          break;

        case LogConnectionInfoType.CredentialSentToPlugin:
          LogManager.LogCredentialsSentToPlugin(offlineData.Connection, false);
          break;

        case LogConnectionInfoType.ConnectionInformation:
          LogManager.LogConnectionInformation(offlineData.Connection, offlineData.Message, false);
          break;
      }

      RemoveOfflineDataFromDisk(path);
    }

    /// <summary>
    /// Collects queued items into a batch. When the queue is momentarily empty, a 10 ms pause gives
    /// late items a chance to join, and then the Merge items are grouped by data source ID and
    /// written. With waitUntilQueueIsEmpty set, an empty queue with nothing pending stops the queue
    /// and returns; for example, three merges queued for one data source end up in a single batch.
    /// </summary>
    private static void WaitForEndOfQueue(BlockingQueue<BlockingCollectionItem> queue, bool waitUntilQueueIsEmpty = false)
    {
      if (queue == null)
        return;

      var eventItems = new List<BlockingCollectionItem>();
      while (queue.IsStopped == false)
      {
       
        if (eventItems.Count > 0)
        {
          if (!queue.HasItems)
          {
            Thread.Sleep(10);
            if (queue.HasItems)
            {
              eventItems.Add(queue.Dequeue());
              continue;
            }

            // Only grouping items to check if the data source has changed
            var groups = eventItems.Where(i => i != null && i.OfflineActionType == OfflineActionType.Merge && i.Connection != null && i.DataSource != null)
              .GroupBy(p => p.DataSource.ID)
              .ToList();

            // When multithreaded offline work is disabled, the batch is written through
            // ThreadManager.Invoke instead of directly on this worker thread.
            if (OptionManager.Options.DisableOfflineMultiThread)
              ThreadManager.Invoke(() => groups.ForEach(ProcessOfflines), true);
            else
              groups.ForEach(ProcessOfflines);

            eventItems.Clear();
          }
            
        }
          
        if (waitUntilQueueIsEmpty)
        {
          if (!queue.HasItems)
          {
            queue.Stop();
            return;
          }
        }

        eventItems.Add(queue.Dequeue());
      }
    }

    /// <summary>
    /// Writes one group of items that share a data source, using the engine of the first item.
    /// Deleted non-group connections are removed and all other items are added; for example, 5
    /// items with 2 deletes of ordinary connections and 1 delete of a group give 2 removals and 3
    /// additions. EndBatch and SaveConnections run even if a removal or add throws.
    /// </summary>
    private static void ProcessOfflines(IEnumerable<BlockingCollectionItem> items)
    {
      if (items == null)
        return;

      using (var sp = DebugStopwatchManager.Create(nameof(ProcessOfflines), true))
      {
        items = items.ToArray();
        var offlineEngine = items.First().DataSource.OfflineEngine;
        offlineEngine.Initialize();

        var removedItems = items.Where(p => p.Connection.IntelligentCacheAction == IntelligentCacheAction.Delete && p.Connection.ConnectionType != ConnectionType.Group).ToList();
        var updatedItems = items.Except(removedItems).ToList();

        try
        {
          offlineEngine.BeginBatch();
          removedItems.ForEach(p => offlineEngine.Remove(p.Connection));
          offlineEngine.Add(updatedItems.Select(p => p.Connection).ToList());
        }
        finally
        {
          offlineEngine.EndBatch();
          offlineEngine.SaveConnections();
        }

        LogManager.LogDebug(DebugStopwatchManager.AppendThreadId(string.Format("Offline merge: {0} saved, {1} removed", updatedItems.Count, removedItems.Count)), DebugLevel.Performance);
        sp.Count = updatedItems.Count;

        items.ForEach(p => p.Connection.Dispose());
      }
    }

    /// <summary>
    /// The file name is the local time formatted as yyyy-MM-dd_HH.mm.ss (the space replaced by an
    /// underscore), an underscore, the counter, and .dat, for example ending in _3.dat for the
    /// third event. The directory is created on demand, and the file name itself is passed along
    /// when the encrypted file is saved.
    /// </summary>
    private static void AddOfflineData(OfflineData offlineData)
    {
      if (offlineData == null)
        return;

      var fileName = string.Format("{0}_{1}{2}", DateTime.Now.ToString("yyyy-MM-dd HH.mm.ss").Replace(" ", "_"), _offlineDataCounter, ".dat");
      fileName = Path.Combine(FileManager.OfflineDataDirectory, fileName);
      _offlineDataCounter++;

      if (!Directory.Exists(FileManager.OfflineDataDirectory))
        Directory.CreateDirectory(FileManager.OfflineDataDirectory);

      EncryptionManager.SaveObjectToEncryptedFile(fileName, offlineData, Path.GetFileName(fileName), false);
    }

    /// <summary>
    /// Stops early without ReadWrite rights, when no offline file exists, or when the data source
    /// stops being current. That check is repeated before each stage, and EndBatch still runs in
    /// the finally. Saving is raised last, inside the batch.
    /// </summary>
    private static void SaveOfflineEngineWorker(object state)
    {
      var dataSource = state as BaseConnectionDataSource;
      if (dataSource == null)
        return;

      if (AllowOffline(dataSource, OfflineMode.ReadWrite) == false)
        return;

      using (var sp = DebugStopwatchManager.Create(nameof(SaveOfflineEngineWorker), true))
      {
        if (OfflineFileExists(dataSource.OfflineEngine) == false)
          return;

        if (IsSecurityProviderOffline(dataSource))
          return;

        dataSource.OfflineEngine.Initialize();

        try
        {
          dataSource.OfflineEngine.BeginBatch();

          using (DebugStopwatch sp2 = DebugStopwatchManager.Create("Save SecurityInfo"))
          {
            if (IsSecurityProviderOffline(dataSource))
              return;

            var securityInfo = SecurityManager.GetOfflineSecurityInfo();
            securityInfo.SerializeForOffline = true;

            // Remove the effect of local user override since the data in the offline
            // file will be shared by multiple users of the same account.
            securityInfo.UserOverrideString = string.Empty;
            
            dataSource.OfflineEngine.SecurityInfo = SerializationManager.SaveObjectToString(securityInfo);
          }
            
          using (DebugStopwatch sw_engine_initialize = DebugStopwatchManager.Create("Save Data/Connections"))
          {
            if (IsSecurityProviderOffline(dataSource))
              return;

            var conDelay = ConnectionManager.DataSourceSettings.OfflineModeExpiration;
            // An expiration setting below 1 means one year from now. For example, 30 gives thirty
            // days from now and 0 gives a year.
            DateTime days = conDelay < 1 ? DateTime.Now.AddYears(1) : DateTime.Now.AddDays(conDelay);

            SaveOfflineConnection(dataSource, dataSource.ConnectionCacheID, dataSource.ConnectionCacheVersion, days);
          }

          if (IsSecurityProviderOffline(dataSource))
            return;

          if (Saving != null)
            Saving(dataSource);
        }
        finally
        {
          dataSource.OfflineEngine.EndBatch();
        }
      }
    }
    
    /// <summary>
    /// Saves the offline connection.
    /// </summary>
    /// <param name="dataSource">The data source.</param>
    /// <param name="cacheID">The cache ID.</param>
    /// <param name="version">The version.</param>
    /// <param name="expirationDate">The expiration date.</param>
    private static void SaveOfflineConnection(BaseConnectionDataSource dataSource, string cacheID, byte[] version, DateTime expirationDate)
    {
      if (dataSource == null)
        return;

      var offlineEngine = (BaseOfflineEngine)dataSource.OfflineEngine;
      offlineEngine.Initialize();

      offlineEngine.Version = version;

      if (string.IsNullOrEmpty(cacheID))
        offlineEngine.CacheID = Guid.Empty;
      else
        offlineEngine.CacheID = new Guid(cacheID);

      offlineEngine.UpdateOffline(expirationDate);
    }

    #endregion

    #endregion
    
    #region Offline Data

    private static OfflineData ToOfflineData(LogCredentialsSentToPluginInfo args)
    {
      return ToOfflineData(args, LogConnectionInfoType.CredentialSentToPlugin);
    }

    private static OfflineData ToOfflineData(LogVPNOpenedInfo args)
    {
      return ToOfflineData(args, LogConnectionInfoType.VPNOpened);
    }

    private static OfflineData ToOfflineData(LogMacroScriptToolExecutionInfo args)
    {
      return ToOfflineData(args, LogConnectionInfoType.MacroScriptToolExecution);
    }

    private static OfflineData ToOfflineData(LogConnectionInfoType type, Connection connection, string dataSourceId, string message)
    {
      return ToOfflineData(new LogConnectionInfo(connection, dataSourceId, message), type);
    }

    private static OfflineData ToOfflineData(LogVPNClosedInfo args)
    {
      return ToOfflineData(args, LogConnectionInfoType.VPNClosed);
    }

    /// <summary>
    /// Adds the open-specific fields to the common conversion. A ResultID without a value is stored
    /// as null rather than as the text of an empty Guid.
    /// </summary>
    private static OfflineData ToOfflineData(LogConnectionOpenedInfo args)
    {
      var res = ToOfflineData(args, LogConnectionInfoType.ConnectionOpened);
      if (res == null)
        return null;

      res.IsEmbedded = args.IsEmbedded;

      res.OpenConnectionMode = args.OpenConnectionMode;

      res.Prompt = args.Prompt;

      if (!args.ResultID.HasValue)
        res.ResultID = null;
      else
        res.ResultID = args.ResultID.GetValueOrDefault().ToString();

      res.SupportClose = args.SupportClose;


      return res;
    }

    private static OfflineData ToOfflineData(LogConnectionClosedInfo args)
    {
      var res = ToOfflineData(args, LogConnectionInfoType.ConnectionClosed);
      if (res == null)
        return null;

      res.ActiveTime = args.ActiveTime;
      res.CloseMode = args.CloseMode;
      res.ClosePrompt = args.ClosePrompt;
      res.ResultID = args.ResultID;

      res.StartDateTime = args.StartDateTime;
      res.StartDateTimeUtc = args.StartDateTimeUtc;
      res.EndDateTime = args.EndDateTime;
      res.EndDateTimeUtc = args.EndDateTimeUtc;

      return res;
    }

    /// <summary>
    /// Builds the shared part of an offline log record: connection ID as text when a connection
    /// exists, start and end times, message, comment, data source and repository. It returns null
    /// for a null input, and callers pass that null on, so AddOfflineData writes nothing.
    /// </summary>
    private static OfflineData ToOfflineData(LogConnectionInfo x, LogConnectionInfoType type)
    {
      if (x == null)
        return null;

      var res = new OfflineData(type);

      if (x.Connection != null)
      {
        res.ConnectionID = x.Connection.ID.ToString();
      }

      SetLogConnectionInfo(x, res);

      res.Message = x.Message;
      res.Comment = x.Comment;

      res.DataSourceID = x.DataSourceID;
      res.RepositoryID = x.RepositoryID;

      return res;
    }

    /// <summary>
    /// Rebuilds the closed-connection log entry. A stored ActiveTime is narrowed to int.
    /// HandleException is set to false, as in the other ToLog conversions.
    /// </summary>
    private static LogConnectionClosedInfo ToLogConnectionClosedInfo(OfflineData args)
    {
      var res = new LogConnectionClosedInfo(args.ResultID, args.DataSourceID, args.RepositoryID, args.Connection, args.ClosePrompt, args.ActiveTime);
      SetLogConnectionInfo(args, res);

      if (args.ActiveTime.HasValue)
        res.ActiveTime = (int)args.ActiveTime.Value;

      res.HandleException = false;
      return res;
    }

    /// <summary>
    /// The host user name comes from the stored connection, or is empty when none was stored. A
    /// stored prompt replaces the constructor's value only when it is non-empty.
    /// </summary>
    private static LogConnectionOpenedInfo ToLogConnectionOpenedInfo(OfflineData args)
    {
      var res = new LogConnectionOpenedInfo(args.Connection, args.DataSourceID, args.RepositoryID, args.Message,
        args.Connection == null ? string.Empty : args.Connection.HostUserName, args.ResultIDAsGuid);

      if (!string.IsNullOrEmpty(args.Prompt))
        res.Prompt = args.Prompt;

      SetLogConnectionInfo(args, res);

      res.HandleException = false;
      return res;
    }

    private static LogMacroScriptToolExecutionInfo ToLogMacroScriptToolExecution(OfflineData args)
    {
      var res = new LogMacroScriptToolExecutionInfo(args.Connection, args.DataSourceID, args.RepositoryID, args.Message,
        args.Comment);

      SetLogConnectionInfo(args, res);

      res.HandleException = false;
      return res;
    }

    private static LogVPNClosedInfo ToLogVPNClosedInfo(OfflineData args)
    {
      var res = new LogVPNClosedInfo(args.Connection, args.DataSourceID, args.RepositoryID);

      SetLogConnectionInfo(args, res);

      res.HandleException = false;
      return res;
    }

    private static LogVPNOpenedInfo ToLogVPNOpenedInfo(OfflineData args)
    {
      var res = new LogVPNOpenedInfo(args.Connection, args.DataSourceID, args.RepositoryID);

      SetLogConnectionInfo(args, res);

      res.HandleException = false;
      return res;
    }

    /// <summary>
    /// Treats DateTime.MinValue as an unset time, so it never overwrites a value the log entry's
    /// constructor may have set.
    /// </summary>
    private static void SetLogConnectionInfo(OfflineData source, LogConnectionInfo result)
    {
      if (source.EndDateTime != DateTime.MinValue)
        result.EndDateTime = source.EndDateTime;

      if (source.EndDateTimeUtc != DateTime.MinValue)
        result.EndDateTimeUtc = source.EndDateTimeUtc;

      if (source.StartDateTime != DateTime.MinValue)
        result.StartDateTime = source.StartDateTime;

      if (source.StartDateTimeUtc != DateTime.MinValue)
        result.StartDateTimeUtc = source.StartDateTimeUtc;
    }

    /// <summary>
    /// In this direction start times are skipped when they equal MinValue, and end times are copied
    /// only when the nullable source has a value.
    /// </summary>
    private static void SetLogConnectionInfo(LogConnectionInfo source, OfflineData result)
    {
      if (source.StartDateTime != DateTime.MinValue)
        result.StartDateTime = source.StartDateTime;

      if (source.StartDateTimeUtc != DateTime.MinValue)
        result.StartDateTimeUtc = source.StartDateTimeUtc;
      
      if (source.EndDateTime.HasValue)
        result.EndDateTime = new DateTime?(source.EndDateTime.Value);

      if (source.EndDateTimeUtc.HasValue)
        result.EndDateTimeUtc = new DateTime?(source.EndDateTimeUtc.Value);
    }

    /// <summary>
    /// Does nothing unless the private vault changed offline, meaning the offline cache ID differs
    /// from the original. If the online ID still equals the original, the offline content is saved
    /// without asking; if it changed too, the user chooses. For example, original A, offline B and
    /// online A saves at once, while online C asks first.
    /// </summary>
    private static void CheckSavePrivateConnections(string originalCacheId, string cacheId, string content)
    {
      if(CompareCacheID(originalCacheId, cacheId) == false)
      {
        var currentCacheId = PrivateConnectionManager.GetPrivateConnectionCacheID();

        bool res = true;
        if (CompareCacheID(currentCacheId, originalCacheId) == false)
          res = Kernel.UIService.ShowYesNoQuestionMessage(MsgResources.YouHavePrivateVaultChangesInBothOfflineAndOnlineWouldYouLikeToOverrideYourOnlineChangesWithTheOfflineChanges) == DialogResult.Yes;

        if (res)
          PrivateConnectionManager.SaveConnectionContent(content);
      }
    }

    /// <summary>
    /// Works like CheckSavePrivateConnections but on override hashes. The user is asked only when
    /// the online hash no longer equals the original hash. The chosen side becomes the custom
    /// security's overrides, the engine stores it with hash and original set equal so no change is
    /// pending afterwards, and only the offline choice is saved to the data source.
    /// </summary>
    private static void CheckSaveUserOverrides(BaseOfflineEngine currentOfflineEngine, string userOverridesHashOriginal, string userOverridesHash, string userOverrides)
    {
      if (CompareCacheID(userOverridesHashOriginal, userOverridesHash) == false)
      {
        var userInfo = currentOfflineEngine.DataSource.Security.GetUser();

        // Required to load user overrides string
        userInfo = currentOfflineEngine.DataSource.Security.GetUser(userInfo.UserSecurity.ID);

        var currentOverrides = userInfo == null ? null : userInfo.UserAccount.ConnectionOverrides;
        var currentHash = String.IsNullOrEmpty(currentOverrides) ? null : StringUtils.GetHashCode32(currentOverrides).ToString();


        bool overrideLocal = true;

        if (CompareCacheID(currentHash, userOverridesHashOriginal) == false)
          overrideLocal = Kernel.UIService.ShowYesNoQuestionMessage(MsgResources.YouHaveUserOverridesChangesInBothOfflineAndOnlineWouldYouLikeToOverrideYourOnlineChangesWithTheOfflineChanges) == DialogResult.Yes;

        SecurityManager.CustomSecurity.UserOverrides = overrideLocal ? userOverrides : currentOverrides;

        if (overrideLocal)
        {
          currentOfflineEngine.SetUserOverrides(userOverrides, userOverridesHash, userOverridesHash);
          currentOfflineEngine.DataSource.SaveConnectionOverrides(SecurityManager.CustomSecurity.UserOverrides);
        }
        else
        {
          currentOfflineEngine.SetUserOverrides(currentOverrides, currentHash, currentHash);
        }
      }
    }
    #endregion

    /// <summary>
    /// One queued unit of work for the background loop: the connection to write, the data source
    /// whose engine receives it, and the action type. WaitForEndOfQueue skips items whose
    /// connection or data source is null.
    /// </summary>
    private class BlockingCollectionItem
    {
      public Connection Connection { get; set; }

      public BaseConnectionDataSource DataSource { get; set; }

      public OfflineActionType OfflineActionType { get; set; }
    }

    /// <summary>
    /// Merge is the only action type; WaitForEndOfQueue keeps only items marked Merge when it
    /// builds its batches.
    /// </summary>
    private enum OfflineActionType
    {
      Merge = 0
    }
  }
}
