/*
 * Base class for connection repositories stored in a SQL database: it builds the SQL text, runs it
 * through ADO.NET, and turns the rows back into Connection objects. Loading starts in
 * GetConnections, which gets a command from GetConnectionsDbCommand whose text is assembled by
 * swapping "[[##…##]]" placeholders. It reads up to four result sets in a fixed order with
 * ReadDatabaseInformation, then decrypts and deserializes the rows after the database connection
 * has been closed. Writes go through SaveConnections, DeleteConnection and the settings methods,
 * each inside one transaction that Rollback undoes on any exception. A list of versioned upgrade
 * actions, filled in the constructor or from files, drives the upgrade script and the version
 * checks.
 */
using Daldevel.RemoteDesktopManager.Business.Entities;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// Derived classes supply the connection string and register upgrade actions, and may override
    /// the SQL dialect hooks, the command and parameter factories, and the Support* flags that
    /// decide which extra count columns the connection query selects and reads.
    /// </summary>
    public abstract class DatabaseConnectionDataSource : BaseConnectionDataSource
    {
        #region Constant

        /// <summary>
        /// Column names used to compare cache versions. CacheFieldName picks one of them, and
        /// ProcessDataSourceSettings always reads the first one from the settings row.
        /// </summary>
        private const string CACHE_CONNECTION_ID_FIELD = "ConnectionCacheID";
        private const string INTELLIGENT_CACHE_ID_FIELD = "IntelligentCacheID";

        #endregion Constant

        #region Field

        /// <summary>
        /// Upgrade actions in registration order. For actions added through RegisterUpgradeAction
        /// or RegisterUpgradeActionBeta, VersionNumber equals list position plus one, and
        /// DBScriptFullUpgrade labels each entry by that position.
        /// </summary>
        private readonly List<DatabaseUpgradeAction> _upgradeActionLst = new List<DatabaseUpgradeAction>();
        private string _advancedParameters;
        private bool _allowBetaDatabaseUpgrade;
        /// <summary>
        /// Counts only the actions that RegisterUpgradeAction or LoadUpgradeActionsFromFiles added.
        /// Beta registrations go into the list without raising this counter.
        /// </summary>
        private int _upgradeActionCount;
        /// <summary>
        /// Holds the first address ResolveIp resolved. It is never cleared in this class.
        /// </summary>
        private string _ip;
        private string _dbLoginUserName;
        /// <summary>
        /// When null, the SecurityProvider getter falls back to the global
        /// SecurityProviderManager.Provider. ClearSecurityProvider sets this field back to null.
        /// </summary>
        private ISecurityProvider _securityProvider;
        private bool _silentUpdate;
        private int _stopAtStep;
        private bool _useDBLogin;

        #endregion Field

        #region Property

        public abstract string ConnectionString { get; }

        public string CacheFieldName
        {
            get
            {
                // With intelligent session caching the IntelligentCacheID column is compared;
                // every other caching type uses ConnectionCacheID.
                if (SessionCachingType == SessionCachingType.IntelligentCache)
                {
                    return INTELLIGENT_CACHE_ID_FIELD;
                }

                return CACHE_CONNECTION_ID_FIELD;
            }
        }

        public override bool CachingEnabled
        {
            get
            {
                // Caching needs both the base setting and the offline manager's permission for
                // connection caching. The cache SQL in AddCacheFilter and the extra result sets in
                // ReadDatabaseInformation depend on this value, so both read it the same way.
                return base.CachingEnabled && OfflineManager.AllowOffline(this, OfflineMode.ConnectionCache);
            }
        }

        /// <summary>
        /// Only the encrypted SafeDBLoginPassword is serialized. This property encrypts on set and
        /// decrypts on get with the fixed key from GetFixPasswordKey, and it maps null or empty to
        /// an empty stored value in both directions.
        /// </summary>
        [XmlIgnore]
        public string DBLoginPassword
        {
            get
            {
                if (string.IsNullOrEmpty(SafeDBLoginPassword))
                {
                    return String.Empty;
                }
                return EncryptionManager.DecryptBasic(SafeDBLoginPassword, GetFixPasswordKey());
            }

            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    SafeDBLoginPassword = string.Empty;
                    return;
                }

                SafeDBLoginPassword = EncryptionManager.EncryptBasic(value, GetFixPasswordKey());
            }
        }

        public string DBLoginUserName
        {
            get { return _dbLoginUserName; }
            set { _dbLoginUserName = value; }
        }

        public virtual string DBScriptCommentPrefix
        {
            get { return "-- "; }
        }

        /// <summary>
        /// Return the SQL script or a message indicate no full upgrade is necessary.
        /// </summary>
        public virtual string DBScriptFullUpgrade
        {
            get
            {
                // The script is built from DatabaseVersion. When DBScriptInit is non-empty and the
                // version reads zero or below, the init block comes first. Then each action from
                // the start index up to UpgradeActionCount follows as a "Version n" block between
                // separators.
                DatabaseVersion = -1;
                StringBuilder builder = new StringBuilder();

                if (!string.IsNullOrEmpty(DBScriptInit))
                {
                    if (DatabaseVersion <= 0)
                    {
                        builder.AppendLine(this.DBScriptCommentPrefix + "Init");
                        builder.AppendLine(this.DBScriptInit);
                        builder.AppendLine(this.UpgradeScriptSeparator + "\n");
                    }
                }

                // A version of -1 is treated like 0, so every action is emitted. Otherwise a
                // version of 5 starts at list index 5, which is the action labelled "Version 6".
                int start = DatabaseVersion == -1 ? 0 : DatabaseVersion;
                for (int i = start; i < this.UpgradeActionCount; i++)
                {
                    DatabaseUpgradeAction action = this._upgradeActionLst[i];
                    builder.AppendLine(this.DBScriptCommentPrefix + "Version " + (i + 1));
                    builder.AppendLine(this.UpgradeScriptSeparator);
                    builder.AppendLine(TrimStatement(action.Statement));
                    builder.AppendLine(this.UpgradeScriptSeparator + "\n");
                }

                // The builder is empty only when no init block was written and the loop had
                // nothing to emit, so the caller gets a single comment line instead of a script.
                if (builder.Length == 0)
                {
                    return this.DBScriptCommentPrefix + MsgResources.YourDatabaseIsAlreadyUpToDate;
                }

                builder.AppendLine(this.DBScriptCommentPrefix + " Update version number");
                // The placeholder is replaced with literal text here, not bound as a parameter.
                // With three counted actions, the final statement sets the stored version to 3.
                builder.AppendLine(this.UpgradeDatabaseVersionScript.Replace("@versionNumber", this.UpgradeActionCount.ToString(CultureInfo.InvariantCulture)));
                builder.AppendLine(this.UpgradeScriptSeparator);

                return builder.ToString();
            }
        }

        public virtual string DBScriptInit
        {
            get { return null; }
        }

        [XmlIgnore]
        public override bool IsLogged
        {
            get
            {
                // True only when this data source is the one the ConnectionManager currently uses
                // and that manager reports it is ready.
                return base.ID == ConnectionManager.DataSource.ID && ConnectionManager.IsReady;
            }

            // Assignments are ignored, because the value is always derived from the
            // ConnectionManager.
            set
            {
            }
        }

        public virtual bool IsOriginalRepositoryIDSupported
        {
            get
            {
                return false;
            }
        }

        public override bool IsUpgradeRequired
        {
            get
            {
                // A negative version means it is unknown, so no upgrade is reported. A database at
                // version 5 with 7 counted actions needs an upgrade; one at version 7 does not.
                int version = this.DatabaseVersion;
                if (version < 0)
                {
                    return false;
                }

                return version < this.UpgradeActionCount;
            }
        }

        public virtual int MaxUpgradeRetry
        {
            get { return 0; }
        }

        public string SafeDBLoginPassword { get; set; }

        [XmlIgnore]
        public ISecurityProvider SecurityProvider
        {
            get
            {
                // A provider set through the setter wins; otherwise the global provider is
                // returned on every read.
                if (_securityProvider == null)
                {
                    return SecurityProviderManager.Provider;
                }

                return _securityProvider;
            }

            set { _securityProvider = value; }
        }

        [XmlIgnore]
        public bool SilentUpdate
        {
            get { return _silentUpdate; }
            set { _silentUpdate = value; }
        }

        [XmlIgnore]
        public int StopAtStep
        {
            get { return this._stopAtStep; }
            set { this._stopAtStep = value; }
        }

        public override bool SupportOfflineMode
        {
            get { return true; }
        }

        public bool AllowBetaDatabaseUpgrade
        {
            get
            {
                return _allowBetaDatabaseUpgrade;
            }

            set
            {
                _allowBetaDatabaseUpgrade = value;
            }
        }

        public virtual string UpgradeDatabaseVersionScript
        {
            get
            {
                // The table name carries the dialect prefix. UpgradeDatabaseVersion binds
                // @versionNumber as a parameter, while DBScriptFullUpgrade replaces it with text.
                return String.Format("UPDATE [{0}Common_DatabaseInformation] SET Version = @versionNumber", SQLTablePrefix);
            }
        }

        [DefaultValue(false)]
        public virtual bool UseDBLogin
        {
            get
            {
                return _useDBLogin;
            }
            set
            {
                _useDBLogin = value;
            }
        }

        [XmlIgnore]
        public int UpgradeActionCount
        {
            get
            {
                // With beta upgrades allowed, the whole list counts, beta actions included. For
                // example, four regular actions plus one beta action give 5 here and 4 otherwise.
                // Without beta, only the first UpgradeActionCount list entries are scripted.
                if (this.AllowBetaDatabaseUpgrade)
                {
                    return this._upgradeActionLst.Count;
                }
                return this._upgradeActionCount;
            }
            private set
            {
                this._upgradeActionCount = value;
            }
        }

        internal virtual string SQLTablePrefix
        {
            get { return string.Empty; }
        }

        protected virtual string SQLBackslash
        {
            get { return @"\"; }
        }

        protected virtual string SQLConcatPrefix
        {
            get { return string.Empty; }
        }

        protected virtual string SQLConcatSeperator
        {
            get { return "+"; }
        }

        protected virtual string SQLLikeEscape
        {
            get { return string.Empty; }
        }

        protected virtual string SQLMaxVersion
        {
            get
            {
                // This text is appended to the connection batch by AddCacheFilter, so it starts
                // with ";" and adds one more result set. GetSessionVersion reads that set as the
                // cache version maximum.
                string sql = @";
SELECT MAX(m.[ConnectionCacheID]) FROM [{0}Connection] m WITH(NOLOCK){1}";
                if (!this.Security.IsRepositorySupported)
                {
                    return string.Format(sql, this.SQLTablePrefix, string.Empty);
                }

                // The parameters named here are added by AddRepositoryFilter for alias "c", which
                // runs on the same command before this text is inserted.
                return string.Format(sql, this.SQLTablePrefix, " WHERE (m.[RepositoryID] = @repositoryId OR m.[RepositoryID] = @globalRepositoryId OR m.[RepositoryID] IS NULL)");
            }
        }

        protected virtual bool SupportAttachmentCount
        {
            get { return false; }
        }

        protected virtual bool SupportHandbookCount
        {
            get { return false; }
        }

        protected virtual bool SupportTodoOpenCount
        {
            get { return false; }
        }

        /// <summary>
        /// The default is empty, so DBScriptFullUpgrade writes blank separator lines unless a
        /// dialect overrides this.
        /// </summary>
        protected virtual string UpgradeScriptSeparator
        {
            get { return string.Empty; }
        }

        private static bool IsMultiThreadLoadingEnabled
        {
            // Read from the options on each access, so a change to the option affects the next
            // load without rebuilding the data source.
            get { return !OptionManager.Options.DisableMultiThreadLoading; }
        }

        #endregion Property

        #region Constructor

        protected DatabaseConnectionDataSource()
        {
            // RegisterUpgradeActions is a virtual call made from the base constructor. The derived
            // override runs before the derived constructor body, so it must not depend on fields
            // that body sets.
            this.RegisterUpgradeActions();
        }

        #endregion Constructor

        #region Method

        /// <summary>
        /// Joins the predicates with " AND " and no parentheses. For example, ["a = 1", "b = 2"]
        /// gives "a = 1 AND b = 2". A null or empty list gives an empty string.
        /// </summary>
        public static string BuildPredicates(List<String> predicates)
        {
            if (predicates == null || predicates.Count == 0)
            {
                return String.Empty;
            }

            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < predicates.Count; i++)
            {
                if (i > 0)
                {
                    builder.Append(" AND ");
                }

                builder.Append(predicates[i]);
            }

            return builder.ToString();
        }

        /// <summary>
        /// An empty connection string yields null rather than a connection. Callers such as
        /// DeleteConnection and SaveConnections check for that null before opening.
        /// </summary>
        public virtual IDbConnection CreateDbConnection(string connectionString)
        {
            if (string.IsNullOrEmpty(connectionString))
            {
                return null;
            }
            return new SqlConnection(connectionString);
        }

        public override bool Upgrade(bool silent, LogManager.LogMessageDelegate logMessage = null)
        {
            // When no upgrade is required this reports success. Otherwise it shows the error, sets
            // the version to -1 and reports failure.
            if (!this.IsUpgradeRequired)
            {
                return true;
            }

            //never update legacy databases without user permission databases
            UIService.ShowErrorMessage(MsgResources.DatabaseUpgradeRequiredDesktopVersionRequired, false);
            // After this assignment IsUpgradeRequired reads a negative version and returns false,
            // if DatabaseVersion keeps the assigned value.
            this.DatabaseVersion = -1;
            return false;
        }

        /// <summary>
        /// Only the select command is set, so the adapter returned here is used only to Fill data,
        /// as GetData does.
        /// </summary>
        protected virtual IDbDataAdapter CreateDbDataAdapter(IDbCommand dbCommand)
        {
            SqlDataAdapter adapter = new SqlDataAdapter();
            ((IDbDataAdapter)adapter).SelectCommand = dbCommand;
            return adapter;
        }

        protected virtual IDbDataParameter CreateParameter()
        {
            return new SqlParameter();
        }

        /// <summary>
        /// The result is cached after the first call. Later calls return the cached address even if
        /// they pass a different hostname. When resolution returns null, the hostname itself is
        /// cached.
        /// </summary>
        protected string ResolveIp(string hostname)
        {
            if (string.IsNullOrEmpty(hostname))
            {
                LogService.LogSilentError("Hostname is null or empty");
                return null;
            }

            if (this._ip == null)
            {
                // If resolution fails, the hostname is kept so callers still have something to
                // connect to.
                this._ip = PingService.ResolveHostIP(hostname) ?? hostname;
            }

            return this._ip;
        }

        /// <summary>
        /// A null value becomes DBNull.Value; otherwise the boxed int is returned unchanged.
        /// </summary>
        public static Object ToDBGuid(int? value)
        {
            return value.HasValue ? (object)value.Value : DBNull.Value;
        }

        /// <summary>
        /// Null, empty text and anything ToGuid maps to Guid.Empty all become DBNull.Value. Any
        /// other text goes through the Guid constructor, which throws if the text is not in a Guid
        /// format.
        /// </summary>
        public static Object ToDBGuid(string value)
        {
            if (String.IsNullOrEmpty(value) || value.ToGuid() == Guid.Empty)
            {
                return DBNull.Value;
            }

            return new Guid(value);
        }

        #endregion Method

        [DefaultValue("")]
        public string AdvancedParameters
        {
            get
            {
                // Line breaks become ";". For example, "Encrypt=true\r\nApp=x" reads as
                // "Encrypt=true;App=x", which InjectAdvancedSettings then splits on ";".
                if (string.IsNullOrEmpty(this._advancedParameters))
                {
                    return string.Empty;
                }

                return StringUtils.NullToEmpty(this._advancedParameters).Replace("\r\n", ";").Replace("\n", ";");
            }
            set
            {
                _advancedParameters = value;
            }
        }

        #region Database Upgrade

        /// <summary>
        /// XmlSerializer calls ShouldSerialize&lt;Name&gt; methods to decide whether to write the
        /// property. An empty user name or stored password is therefore left out of the XML.
        /// </summary>
        public virtual bool ShouldSerializeDBLoginUserName()
        {
            return !String.IsNullOrEmpty(this.DBLoginUserName);
        }

        public virtual bool ShouldSerializeSafeDBLoginPassword()
        {
            return !String.IsNullOrEmpty(this.SafeDBLoginPassword);
        }

        public override bool ShouldSerializeTwoFactorInfo()
        {
            return true;
        }

        /// <summary>
        /// Replaces the registered actions with one action per "*.sql" file in the folder. It
        /// returns false and leaves the list unchanged when the folder is missing or holds no such
        /// files.
        /// </summary>
        public bool LoadUpgradeActionsFromFiles(string path)
        {
            if (Directory.Exists(path) == false)
            {
                return false;
            }

            string[] files = Directory.GetFiles(path, "*.sql");
            if (files.IsNullOrEmpty())
            {
                return false;
            }

            // Files are processed in name order, so zero-padded names such as "002_Upg.sql" and
            // "010_Upg.sql" load in version order.
            System.Array.Sort(files, StringComparer.InvariantCulture);
            this._upgradeActionLst.Clear();
            this.UpgradeActionCount = 0;

            foreach (string file in files)
            {
                string sql = File.ReadAllText(file);

                string fileName = Path.GetFileName(file);
                if (!string.IsNullOrEmpty(fileName))
                {
                    // The version comes from the digits before the first underscore. "007_Upg.sql"
                    // has its underscore at index 3 and yields version 7. "12_x.sql" has it at
                    // index 2 and stops the loop, so no later files are loaded.
                    int index = fileName.IndexOf("_", StringComparison.Ordinal);
                    if (index < 3)
                    {
                        break;
                    }

                    int version = int.Parse(fileName.Substring(0, index));
                    DatabaseUpgradeAction action = new DatabaseUpgradeAction(sql, version);
                    this.UpgradeActionCount++;
                    this._upgradeActionLst.Add(action);
                }
            }
            return true;
        }

        /// <summary>
        /// Compares the database-specific fields with the original copy after the base comparison.
        /// It does nothing more if the base already marked the cache dirty or the original is a
        /// different kind of data source.
        /// </summary>
        public override void OfflineCacheDirty(BaseConnectionDataSource original)
        {
            base.OfflineCacheDirty(original);

            if (IsOfflineCacheDirty)
            {
                return;
            }

            DatabaseConnectionDataSource origDs = original as DatabaseConnectionDataSource;
            if (origDs == null)
            {
                return;
            }

            // The flag is raised first so that each early return below leaves it set. It is
            // cleared only when none of the three OriginalCompare calls returns true.
            IsOfflineCacheDirty = true;

            if (OriginalCompare(origDs.DBLoginUserName, this.DBLoginUserName))
            {
                return;
            }

            if (OriginalCompare(origDs.DBLoginPassword, this.DBLoginPassword))
            {
                return;
            }

            if (OriginalCompare(origDs.AdvancedParameters, this.AdvancedParameters))
            {
                return;
            }

            IsOfflineCacheDirty = false;
        }

        /// <summary>
        /// Register the custom code used for a Upgrade.
        /// </summary>
        protected abstract void RegisterUpgradeActions();

        /// <summary>
        /// The version number is the next list position. With three actions already registered,
        /// this one gets version 4 and raises UpgradeActionCount by one.
        /// </summary>
        protected virtual void RegisterUpgradeAction(string sql, bool allowTransaction = true, string token = null)
        {
            DatabaseUpgradeAction action = new DatabaseUpgradeAction(sql, this._upgradeActionLst.Count + 1);
            action.AllowTransaction = allowTransaction;
            action.Token = token;
            this.UpgradeActionCount++;
            this._upgradeActionLst.Add(action);
        }

        /// <summary>
        /// Beta actions are disabled and do not raise the counter, so they count only when
        /// AllowBetaDatabaseUpgrade makes UpgradeActionCount use the full list size.
        /// </summary>
        protected virtual void RegisterUpgradeActionBeta(string sql, bool allowTransaction = true, string token = null)
        {
            DatabaseUpgradeAction action = new DatabaseUpgradeAction(sql, this._upgradeActionLst.Count + 1);
            action.AllowTransaction = allowTransaction;
            action.Token = token;
            action.Enabled = false;
            this._upgradeActionLst.Add(action);
        }

        /// <summary>
        /// Writes one file per action, named by its version padded to three digits (version 7 gives
        /// "007_Upg.sql"), which is the form LoadUpgradeActionsFromFiles parses back. Existing
        /// files with the same name are overwritten.
        /// </summary>
        public void SaveUpgradeActionsToFiles(string path)
        {
            foreach (DatabaseUpgradeAction action in this._upgradeActionLst)
            {
                string file = Path.Combine(path, action.VersionNumber.ToString(CultureInfo.InvariantCulture).PadLeft(3, '0') + "_Upg.sql");

                string statement = action.Statement;
                if (statement != null) { statement = statement.Trim(); }
                if (string.IsNullOrEmpty(statement))
                {
                    // An empty statement is written as a comment line, so the file still exists
                    // and the version keeps its slot when the files are read back.
                    statement = "--placeholder";
                }
                File.WriteAllText(file, statement);
            }
        }

        /// <summary>
        /// Runs the version update on an already open connection with a 120-second command timeout.
        /// The transaction overload below keeps the provider's default timeout.
        /// </summary>
        public virtual void UpgradeDatabaseVersion(int versionNumber, IDbConnection dbConnection)
        {
            string sql = this.UpgradeDatabaseVersionScript;
            IDbDataParameter[] parameters = new IDbDataParameter[]
            {
                CreateParameter("@versionNumber", versionNumber)
            };

            int result = this.ExecuteNonQuery(sql, dbConnection, parameters, 120);
        }

        public virtual void UpgradeDatabaseVersion(int versionNumber, IDbTransaction transaction)
        {
            string sql = this.UpgradeDatabaseVersionScript;
            IDbDataParameter[] parameters = new IDbDataParameter[]
            {
                CreateParameter("@versionNumber", versionNumber)
            };

            int result = this.ExecuteNonQuery(sql, transaction, parameters);
        }

        #endregion Database Upgrade

        #region Database Access

        /// <summary>
        /// Values flow from this instance into the argument, not the other way. After the base
        /// copy, only the beta flag, the login mode and the login credentials are copied, and only
        /// when the target is also a database data source.
        /// </summary>
        public override void Assign(BaseConnectionDataSource dataSource)
        {
            if (dataSource == null)
            {
                return;
            }

            base.Assign(dataSource);

            DatabaseConnectionDataSource databaseDataSource = dataSource as DatabaseConnectionDataSource;
            if (databaseDataSource == null)
            {
                return;
            }

            databaseDataSource.AllowBetaDatabaseUpgrade = this.AllowBetaDatabaseUpgrade;
            databaseDataSource.UseDBLogin = this.UseDBLogin;
            databaseDataSource.SafeDBLoginPassword = this.SafeDBLoginPassword;
            databaseDataSource.DBLoginUserName = this.DBLoginUserName;
        }

        public override void ClearSecurityProvider()
        {
            this.SecurityProvider = null;
        }

        public virtual IDbCommand CreateDbCommand(string sql, IDbConnection dbConnection)
        {
            IDbCommand command = dbConnection.CreateCommand();
            command.CommandText = sql;
            return command;
        }

        /// <summary>
        /// A timeout of -1 uses ConnectionString as it is; any other value asks
        /// GetConectionStringWithTimeout for a variant. The Azure flag then routes the string
        /// through GetMasterConnectionString.
        /// </summary>
        public IDbConnection CreateDbConnection(int connectTimeout = -1, bool isAzure = false)
        {
            string connectionString = connectTimeout == -1 ? this.ConnectionString : this.GetConectionStringWithTimeout(connectTimeout);
            if (isAzure)
            {
                connectionString = this.GetMasterConnectionString(connectionString);
            }
            return this.CreateDbConnection(connectionString);
        }

        /// <summary>
        /// A null value is stored as DBNull.Value so the provider sends SQL NULL. Each call makes a
        /// new parameter object, because an SqlParameter cannot belong to two commands' parameter
        /// collections.
        /// </summary>
        public virtual IDbDataParameter CreateParameter(string name, object value)
        {
            IDbDataParameter parameter = this.CreateParameter();
            parameter.ParameterName = name;
            if (value == null)
            {
                value = DBNull.Value;
            }
            parameter.Value = value;
            return parameter;
        }

        public override bool DeleteConnection(Connection connection)
        {
            if (connection == null)
            {
                return false;
            }

            using (IDbConnection dbConnection = this.CreateDbConnection())
            {
                if (dbConnection == null) { return false; }
                dbConnection.Open();

                IDbTransaction transaction = dbConnection.BeginTransaction();

                try
                {
                    this.Todo.DeleteTodos(connection, transaction);

                    this.DeleteConnection(connection, transaction);
                    this.Attachment.DeleteAttachments(connection, transaction);

                    transaction.Commit();
                    return true;
                }
                catch (Exception ex)
                {
                    // Rollback swallows its own errors, so the original exception is still the one
                    // that is logged and shown.
                    Rollback(transaction);
                    LogManager.LogError(ex);
                    UIService.ShowMessage(ex.ToString());
                }
            }

            return false;
        }

        /// <summary>
        /// Execute a non query
        /// </summary>
        /// <param name="sql"></param>
        /// <returns>The number of rows affected</returns>
        public int ExecuteNonQuery(String sql)
        {
            return this.ExecuteNonQuery(sql, (IDbDataParameter[])null);
        }

        /// <summary>
        /// Execute a non query
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="parameters"></param>
        /// <returns>The number of rows affected</returns>
        public int ExecuteNonQuery(String sql, params IDbDataParameter[] parameters)
        {
            // Opens a new connection for this single statement and closes it when the using block
            // ends. The profiler entry is labelled with the SQL text.
            using (DebugStopwatchManager.Create(CombineSql(sql), true, ProfilerLevel.Detail))
            {
                using (IDbConnection dbConnection = this.CreateDbConnection())
                {
                    dbConnection.Open();
                    IDbCommand dbCommand = this.CreateDbCommand(sql, dbConnection);
                    try
                    {
                        if (parameters != null)
                        {
                            AddParameters(dbCommand, parameters);
                        }

                        this.PrepareDbCommand(dbCommand);
                        return dbCommand.ExecuteNonQuery();
                    }
                    finally
                    {
                        // Always dispose command to release Connection
                        dbCommand?.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Execute a non query
        /// </summary>
        /// <param name="sql"></param>
        /// <returns>The number of rows affected</returns>
        public int ExecuteNonQuery(String sql, IDbTransaction dbTransaction)
        {
            return ExecuteNonQuery(sql, dbTransaction, null);
        }

        /// <summary>
        /// Execute a non query
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="dbTransaction"></param>
        /// <param name="parameters"></param>
        /// <param name="commandTimeout">Command timeout</param>
        /// <returns>The number of rows affected</returns>
        public int ExecuteNonQuery(String sql, IDbTransaction dbTransaction, params IDbDataParameter[] parameters)
        {
            return this.ExecuteNonQuery(sql, dbTransaction, parameters, -1);
        }

        /// <summary>
        /// Runs on the transaction's connection, so the transaction must still be open. A timeout
        /// of -1 keeps the provider's default command timeout.
        /// </summary>
        public int ExecuteNonQuery(String sql, IDbTransaction dbTransaction, IDbDataParameter[] parameters, int commandTimeout = -1)
        {
            IDbConnection dbConnection = dbTransaction.Connection;
            using (DebugStopwatchManager.Create(CombineSql(sql), true, ProfilerLevel.Detail))
            {
                using (IDbCommand dbCommand = this.CreateDbCommand(sql, dbConnection))
                {
                    dbCommand.Transaction = dbTransaction;
                    if (commandTimeout != -1)
                    {
                        dbCommand.CommandTimeout = commandTimeout;
                    }

                    AddParameters(dbCommand, parameters);
                    this.PrepareDbCommand(dbCommand);
                    return dbCommand.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// The connection must already be open; this overload neither opens nor closes it.
        /// </summary>
        public int ExecuteNonQuery(String sql, IDbConnection dbConnection, IDbDataParameter[] parameters, int commandTimeout = -1)
        {
            using (DebugStopwatchManager.Create(CombineSql(sql), true, ProfilerLevel.Detail))
            {
                using (IDbCommand dbCommand = this.CreateDbCommand(sql, dbConnection))
                {
                    AddParameters(dbCommand, parameters);
                    if (commandTimeout != -1)
                    {
                        dbCommand.CommandTimeout = commandTimeout;
                    }
                    this.PrepareDbCommand(dbCommand);

                    return dbCommand.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Execute and return an IDbReader
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="dbConnection"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public IDataReader ExecuteReader(String sql, IDbConnection dbConnection, IDbDataParameter[] parameters)
        {
            // The command is disposed when this method returns, but the reader still needs the
            // connection. The caller must keep the connection open until the reader is closed.
            using (DebugStopwatchManager.Create(CombineSql(sql), true, ProfilerLevel.Detail))
            {
                using (IDbCommand dbCommand = this.CreateDbCommand(sql, dbConnection))
                {
                    AddParameters(dbCommand, parameters);
                    this.PrepareDbCommand(dbCommand);
                    return dbCommand.ExecuteReader();
                }
            }
        }

        /// <summary>
        /// Execute the sql in a "scalar" way
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="dbTransaction"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public T ExecuteScalar<T>(String sql, IDbTransaction dbTransaction, IDbDataParameter[] parameters)
        {
            using (DebugStopwatchManager.Create(CombineSql(sql), true, ProfilerLevel.Detail))
            {
                using (IDbCommand dbCommand = this.CreateDbCommand(sql, dbTransaction.Connection))
                {
                    dbCommand.Transaction = dbTransaction;
                    AddParameters(dbCommand, parameters);
                    this.PrepareDbCommand(dbCommand);
                    object result = dbCommand.ExecuteScalar();
                    if (result == DBNull.Value)
                    {
                        return default(T);
                    }

                    // A database NULL becomes default(T). Otherwise this is an unboxing cast, so T
                    // must match the column's runtime type exactly; an int column read as long
                    // throws InvalidCastException.
                    return (T)result;
                }
            }
        }

        /// <summary>
        /// Execute the sql in a "scalar" way
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public T ExecuteScalar<T>(String sql)
        {
            // A null parameter array binds to the params overload, which skips AddParameters when
            // parameters is null.
            return this.ExecuteScalar<T>(sql, null);
        }

        /// <summary>
        /// Execute the sql in a "scalar" way
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public virtual T ExecuteScalar<T>(String sql, params IDbDataParameter[] parameters)
        {
            // Uses its own connection, opened and closed here, so it cannot see uncommitted
            // changes from another transaction.
            using (DebugStopwatchManager.Create(CombineSql(sql), true, ProfilerLevel.Detail))
            {
                using (IDbConnection dbConnection = this.CreateDbConnection())
                {
                    dbConnection.Open();
                    using (IDbCommand dbCommand = this.CreateDbCommand(sql, dbConnection))
                    {
                        if (parameters != null)
                        {
                            AddParameters(dbCommand, parameters);
                        }

                        this.PrepareDbCommand(dbCommand);
                        object result = dbCommand.ExecuteScalar();
                        if (result == DBNull.Value)
                        {
                            return default(T);
                        }

                        return (T)result;
                    }
                }
            }
        }

        public T ExecuteScalar<T>(String sql, IDbConnection dbConnection, IDbDataParameter[] parameters)
        {
            using (DebugStopwatchManager.Create(CombineSql(sql), true, ProfilerLevel.Detail))
            {
                using (IDbCommand dbCommand = this.CreateDbCommand(sql, dbConnection))
                {
                    AddParameters(dbCommand, parameters);
                    this.PrepareDbCommand(dbCommand);
                    object result = dbCommand.ExecuteScalar();
                    if (result == DBNull.Value)
                    {
                        return default(T);
                    }

                    return (T)result;
                }
            }
        }

        /// <summary>
        /// Execute the sql in a "scalar" way
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="dbTransaction"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public int ExecuteScalar(String sql, IDbTransaction dbTransaction, IDbDataParameter[] parameters)
        {
            using (DebugStopwatchManager.Create(CombineSql(sql), true, ProfilerLevel.Detail))
            {
                using (IDbCommand dbCommand = this.CreateDbCommand(sql, dbTransaction.Connection))
                {
                    dbCommand.Transaction = dbTransaction;
                    AddParameters(dbCommand, parameters);
                    this.PrepareDbCommand(dbCommand);
                    object result = dbCommand.ExecuteScalar();
                    if (result == DBNull.Value)
                    {
                        return 0;
                    }
                    // Convert.ToInt32 also accepts long and decimal results, such as COUNT_BIG or
                    // SUM, and an empty result (null) becomes 0 just like DBNull.
                    return Convert.ToInt32(result);
                }
            }
        }

        public int ExecuteScalar(String sql)
        {
            return this.ExecuteScalar(sql, (IDbDataParameter[])null);
        }

        /// <summary>
        /// Execute the sql in a "scalar" way
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public int ExecuteScalar(String sql, IDbDataParameter[] parameters)
        {
            using (DebugStopwatchManager.Create(CombineSql(sql), true, ProfilerLevel.Detail))
            {
                using (IDbConnection dbConnection = this.CreateDbConnection())
                {
                    dbConnection.Open();
                    using (IDbCommand dbCommand = this.CreateDbCommand(sql, dbConnection))
                    {
                        AddParameters(dbCommand, parameters);
                        this.PrepareDbCommand(dbCommand);
                        object result = dbCommand.ExecuteScalar();
                        if (result == DBNull.Value)
                        {
                            return 0;
                        }
                        return Convert.ToInt32(result);
                    }
                }
            }
        }

        /// <summary>
        /// Execute the sql in a "scalar" way
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="dbConnection"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public int ExecuteScalar(String sql, IDbConnection dbConnection, IDbDataParameter[] parameters)
        {
            using (DebugStopwatchManager.Create(CombineSql(sql), true, ProfilerLevel.Detail))
            {
                using (IDbCommand dbCommand = this.CreateDbCommand(sql, dbConnection))
                {
                    AddParameters(dbCommand, parameters);
                    this.PrepareDbCommand(dbCommand);
                    object result = dbCommand.ExecuteScalar();
                    if (result == DBNull.Value)
                    {
                        return 0;
                    }
                    return Convert.ToInt32(result);
                }
            }
        }

        /// <summary>
        /// Execute one or multiple sql command, NOT safe from sql injection
        /// </summary>
        /// <param name="script"></param>
        /// <returns></returns>
        public virtual int ExecuteScript(String script, IDbConnection dbConnection)
        {
            // The text is executed as one command with a 300-second timeout (600 seconds in the
            // transaction overload), so scripts that need batch separators must be split by the
            // caller.
            return this.ExecuteNonQuery(script, dbConnection, null, 300);
        }

        /// <summary>
        /// Execute one or multiple sql command, NOT safe from sql injection
        /// </summary>
        /// <param name="script"></param>
        /// <returns></returns>
        public virtual int ExecuteScript(String script, IDbTransaction dbTransaction)
        {
            return this.ExecuteNonQuery(script, dbTransaction, null, 600);
        }

        /// <summary>
        /// Loads every visible connection. The query runs, the raw rows are read while the
        /// connection is open, and decryption and deserialization happen after it closes. The
        /// result combines full connections for rows changed since the cached version with key-only
        /// entries for unchanged rows.
        /// </summary>
        public override Connection[] GetConnections()
        {
            using (DebugStopwatchManager.Create("GetConnections", true, ProfilerLevel.Medium))
            {
                List<Connection> connections;
                byte[] maxVersion;
                int count;
                Guid? originalRepositoryID;
                List<DatabaseConnectionInformation> dbInformations;
                using (IDbConnection dbConnection = this.CreateDbConnection())
                {
                    if (dbConnection == null)
                    {
                        return new Connection[] { };
                    }

                    // GetConnectionsDbCommand opens the connection itself; no explicit Open call
                    // is made in this method.
                    using (IDbCommand dbCommand = this.GetConnectionsDbCommand(dbConnection))
                    {
                        using (DebugStopwatchManager.Create(CombineSql(dbCommand.CommandText), true, ProfilerLevel.Detail))
                        {
                            // The connections list starts with the intelligent-cache key entries,
                            // and DecryptAndDeserializeConnectionData appends the decrypted rows
                            // to the same list.
                            dbInformations = this.ReadDatabaseInformation(dbCommand, out connections, out maxVersion, out count, out originalRepositoryID);
                        }
                    }
                }

                // Stored before decryption so the next GetConnections call asks only for rows
                // newer than this version.
                ConnectionCacheVersion = maxVersion;

                //Gets and expand variables
                DecryptAndDeserializeConnectionData(dbInformations, connections);
                // With 3 key entries and 5 decrypted rows, count is 3 and the list holds 8, so the
                // log reports 5 connections from the database.
                this.LogConnectionCount(count, connections);
                // A null means the repository check result set came back with no row or a NULL.
                // The code then switches the saved options to the first repository by name,
                // refreshes, and aborts this load with UserCancelConnectionException. A Guid.Empty
                // value instead means no check was made.
                if (originalRepositoryID == null)
                {
                    //logout
                    RepositoryManager.Refresh(true);
                    var repositories = RepositoryManager.Repositories;
                    if (repositories.IsNullOrEmpty())
                    {
                        string repositoryName = "Default";
                        string message = string.Format(MsgResources.UserXHasNotBeenGrantedAccessRightsToRepositoryYPleaseContactYourSystemAdministrator, SecurityManager.CurrentLoggedUserName, repositoryName);
                        UIService.ShowErrorMessage(message, false);
                    }
                    else
                    {
                        // Repositories are ordered by name so the same fallback repository is
                        // chosen each time.
                        var firstRepositoryID = repositories.OrderBy(c => c.Name).First().ID;
                        var dataSourceID = DataSourceManager.DataSource.ID;
                        var connectionRepo = OptionManager.Options.DataSourceList.FirstOrDefault(c => c.ID == dataSourceID);
                        if (connectionRepo != null)
                        {
                            connectionRepo.RepositoryID = firstRepositoryID.ToString();
                            OptionManager.SaveOptions(true);
                            RepositoryManager.RepositoryID = firstRepositoryID.ToString();
                            ActionService.RefreshConnections(true, true, false, null);
                        }
                    }
                    // Thrown after the fallback whether or not a repository was found, so the
                    // caller never receives the connections of the missing repository.
                    throw new UserCancelConnectionException();
                }

                // Each information object is disposed only after its Connection has been taken
                // into the result list.
                foreach (var databaseConnectionInformation in dbInformations)
                {
                    databaseConnectionInformation.Dispose();
                }

                return connections != null ? connections.ToArray() : new Connection[] { };
            }
        }

        /// <summary>
        /// Loads one repository's connections inside the caller's transaction. The command keeps
        /// only the main result set, so one read pass fills the raw rows before decryption.
        /// </summary>
        internal Connection[] GetConnections(Guid repositoryID, IDbTransaction dbTransaction)
        {
            using (DebugStopwatchManager.Create("GetConnections", true, ProfilerLevel.Medium))
            {
                List<Connection> connections = new List<Connection>();
                List<DatabaseConnectionInformation> dbInformations = new List<DatabaseConnectionInformation>();
                using (IDbCommand dbCommand = this.GetRepositoryConnectionsDbCommand(dbTransaction.Connection, repositoryID))
                {
                    dbCommand.Transaction = dbTransaction;
                    using (DebugStopwatchManager.Create(CombineSql(dbCommand.CommandText), true, ProfilerLevel.Detail))
                    {
                        using (IDataReader dataReader = dbCommand.ExecuteReader())
                        {
                            this.LoadDatabaseInformation(dataReader, dbInformations);
                        }
                    }
                }

                this.DecryptAndDeserializeConnectionData(dbInformations, connections);

                foreach (var databaseConnectionInformation in dbInformations)
                {
                    databaseConnectionInformation.Dispose();
                }

                return connections.ToArray();
            }
        }

        /// <summary>
        /// Returns only the first table, so extra result sets in the SQL are filled but dropped.
        /// </summary>
        public DataTable GetData(String sql, params IDbDataParameter[] parameters)
        {
            using (DebugStopwatchManager.Create(CombineSql(sql), true, ProfilerLevel.Detail))
            {
                using (IDbConnection dbConnection = this.CreateDbConnection())
                {
                    dbConnection.Open();
                    IDbCommand dbCommand = this.CreateDbCommand(sql, dbConnection);
                    try
                    {
                        AddParameters(dbCommand, parameters);
                        this.PrepareDbCommand(dbCommand);
                        IDbDataAdapter adapter = this.CreateDbDataAdapter(dbCommand);
                        DataSet dataSet = new DataSet();
                        adapter.Fill(dataSet);
                        // Tables[0] throws if the statement produced no result set at all, such as
                        // a plain UPDATE.
                        return dataSet.Tables[0];
                    }
                    finally
                    {
                        // Always dispose command to release Connection
                        if (dbCommand != null)
                        {
                            dbCommand.Dispose();
                        }
                    }

                }
            }
        }

        /// <summary>
        /// The connection is not opened here. DbDataAdapter.Fill opens a closed connection and
        /// closes it again after filling.
        /// </summary>
        public DataTable GetData(String sql, IDbDataParameter[] parameters, String connectionString)
        {
            using (DebugStopwatchManager.Create(CombineSql(sql), true, ProfilerLevel.Detail))
            {
                using (IDbConnection dbConnection = this.CreateDbConnection(connectionString))
                {
                    IDbCommand dbCommand = this.CreateDbCommand(sql, dbConnection);
                    try
                    {
                        AddParameters(dbCommand, parameters);
                        this.PrepareDbCommand(dbCommand);
                        IDbDataAdapter adapter = this.CreateDbDataAdapter(dbCommand);
                        DataSet dataSet = new DataSet();
                        adapter.Fill(dataSet);
                        return dataSet.Tables[0];
                    }
                    finally
                    {
                        // Always dispose command to release Connection
                        if (dbCommand != null)
                        {
                            dbCommand.Dispose();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A null connection yields null instead of a table. The transaction overload below does
        /// the same for a null transaction.
        /// </summary>
        public DataTable GetData(String sql, IDbDataParameter[] parameters, IDbConnection dbConnection)
        {
            if (dbConnection == null)
            {
                return null;
            }

            using (DebugStopwatchManager.Create(CombineSql(sql), true, ProfilerLevel.Detail))
            {
                using (IDbCommand dbCommand = this.CreateDbCommand(sql, dbConnection))
                {
                    AddParameters(dbCommand, parameters);
                    this.PrepareDbCommand(dbCommand);
                    IDbDataAdapter adapter = this.CreateDbDataAdapter(dbCommand);
                    DataSet dataSet = new DataSet();
                    adapter.Fill(dataSet);
                    return dataSet.Tables[0];
                }
            }
        }

        public DataTable GetData(String sql, IDbDataParameter[] parameters, IDbTransaction dbTransaction)
        {
            if (dbTransaction == null)
            {
                return null;
            }

            using (DebugStopwatchManager.Create(CombineSql(sql), true, ProfilerLevel.Detail))
            {
                using (IDbCommand dbCommand = this.CreateDbCommand(sql, dbTransaction.Connection))
                {
                    dbCommand.Transaction = dbTransaction;
                    AddParameters(dbCommand, parameters);
                    this.PrepareDbCommand(dbCommand);
                    IDbDataAdapter adapter = this.CreateDbDataAdapter(dbCommand);
                    DataSet dataSet = new DataSet();
                    adapter.Fill(dataSet);
                    return dataSet.Tables[0];
                }
            }
        }

        /// <summary>
        /// Base settings name only the default security provider. Derived classes can return more.
        /// </summary>
        public override DataSourceSettings GetDataSourceSettings()
        {
            return new DataSourceSettings
            {
                SecurityProviderName = DefaultSecurityProvider.ProviderName
            };
        }

        /// <summary>
        /// Return all string for a column
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public string[] GetDataStrings(String sql, params IDbDataParameter[] parameters)
        {
            // Reads only the first column and skips NULLs and empty strings, so the array can be
            // shorter than the row count.
            using (DebugStopwatchManager.Create(CombineSql(sql), true, ProfilerLevel.Detail))
            {
                using (IDbConnection dbConnection = this.CreateDbConnection())
                {
                    dbConnection.Open();
                    using (IDbCommand dbCommand = this.CreateDbCommand(sql, dbConnection))
                    {
                        AddParameters(dbCommand, parameters);
                        this.PrepareDbCommand(dbCommand);
                        List<string> list = new List<string>();
                        using (IDataReader dataReader = dbCommand.ExecuteReader())
                        {
                            while (dataReader.Read())
                            {
                                if (dataReader.IsDBNull(0))
                                {
                                    continue;
                                }

                                string source = dataReader.GetString(0);
                                if (!string.IsNullOrEmpty(source))
                                {
                                    list.Add(source);
                                }
                            }
                        }

                        return list.ToArray();
                    }
                }
            }
        }

        /// <summary>
        /// Normalizes ids for SQL parameters. Null, an empty Guid? and empty strings become
        /// DBNull.Value. A Guid becomes its upper-case string form, other strings are upper-cased,
        /// and values of any other type pass through unchanged.
        /// </summary>
        public virtual object GetGuidValue(object id)
        {
            if (id == null)
            {
                return DBNull.Value;
            }

            // A boxed Guid? with a value is boxed as a plain Guid, so this test also matches every
            // Guid; only the null case is already handled above.
            if (id is Guid?)
            {
                var nullable = (Guid?)id;
                if (!nullable.HasValue)
                {
                    return DBNull.Value;
                }

                id = nullable.Value;
                //Fall through
            }

            if (id is Guid)
            {
                return ((Guid)id).ToString().ToUpper();
            }

            string str = id as String;
            if (str != null)
            {
                if (String.IsNullOrEmpty(str))
                {
                    return DBNull.Value;
                }
                return str.ToUpper();
            }

            return id;
        }

        /// <summary>
        /// Xml schema of the database to be used in RDMO
        /// </summary>
        /// <returns>Return an xml schema or null</returns>
        public virtual string GetSchemaXml()
        {
            return null;
        }

        /// <summary>
        /// Reads the two cache version maxima, ConnectionCacheID and IntelligentCacheID, in that
        /// order, limited to the global and current repositories when repositories are supported.
        /// It returns null when the table does not have exactly two columns or has no row.
        /// </summary>
        public override byte[][] GetServerVersions()
        {
            string sql = "SELECT MAX(ConnectionCacheID), MAX(IntelligentCacheID) FROM {0}Connection E WITH(NOLOCK){1}";

            IDbDataParameter[] parameters = new IDbDataParameter[] { };
            if (Security.IsRepositorySupported)
            {
                String repositoryString = (" WHERE RepositoryId in (" + "@globalRepositoryId" + ", " + "@repositoryId" + ")");
                String globalRepositoryID = ConnectionDefinitionManager.DefaultRepositoryID.ToString();
                // A blank repository id falls back to the default repository, matching what the
                // connection filters use.
                String repositoryId = string.IsNullOrWhiteSpace(this.RepositoryID) ? ConnectionDefinitionManager.DefaultRepositoryID.ToString() : this.RepositoryID;
                parameters = new IDbDataParameter[]
                {
                    CreateParameter("@globalRepositoryId", globalRepositoryID),
                    CreateParameter("@repositoryId", repositoryId),
                    CreateParameter("@globalRepositoryId2", globalRepositoryID),
                    CreateParameter("@repositoryId2", repositoryId)
                };
                sql = String.Format(sql, this.SQLTablePrefix, repositoryString);
            }
            else
            {
                sql = String.Format(sql, this.SQLTablePrefix, String.Empty);
            }

            DataTable data = this.GetData(sql, parameters);

            if (data.Columns.Count != 2)
            {
                return null;
            }

            if (data.Rows.Count <= 0)
            {
                return null;
            }

            DataRow row = data.Rows[0];

            List<byte[]> result = new List<byte[]>();

            // Index 0 is the connection cache version and index 1 the intelligent cache version;
            // the order matches the SELECT list.
            result.Add(ConvertVersionToBytes(row[0]));
            result.Add(ConvertVersionToBytes(row[1]));

            return result.ToArray();
        }

        /// <summary>
        /// Returns the stored data of one setting type for the current user, or null when offline
        /// or when no row matches.
        /// </summary>
        public override string GetUserRoamingSettings(UserRoamingSettingType settingType, String cacheId)
        {
            if (OfflineManager.IsOffline)
            {
                return null;
            }

            using (IDbConnection dbConnection = this.CreateDbConnection())
            {
                dbConnection.Open();

                string sql =
                    @"
SELECT Data FROM [MSP_UserRoamingSettings] WITH(NOLOCK)
WHERE (UserInfoID = @userInfoID)
AND (Type = @type)
AND (@cacheId IS NULL OR Checksum = @cacheId)
";

                List<IDbDataParameter> dbParameters = new List<IDbDataParameter>();

                // An empty cacheId is sent as NULL, which makes the "@cacheId IS NULL" branch true
                // and ignores the Checksum. Any other value must equal the stored Checksum.
                if (string.IsNullOrEmpty(cacheId))
                {
                    cacheId = null;
                }

                dbParameters.Add(CreateParameter("@userInfoID", GetGuidValue(SecurityManager.UserInfoID)));
                dbParameters.Add(CreateParameter("@type", (int)settingType));
                dbParameters.Add(CreateParameter("@cacheId", cacheId));

                return this.ExecuteScalar<string>(sql, dbParameters.ToArray());
            }
        }

        /// <summary>
        /// Used to tell if the database had change since the last read
        /// </summary>
        /// <returns>True if changed or DB is offline</returns>
        public override bool HasSecurityChanged()
        {
            // Without a known cache id, the offline engine's id and version are used. With no
            // engine, an empty engine id or an expired engine, the method reports a change right
            // away.
            if (String.IsNullOrEmpty(this.ConnectionCacheID) == true)
            {
                if (this.OfflineEngine == null)
                {
                    return true;
                }

                if (this.OfflineEngine.CacheID == Guid.Empty)
                {
                    return true;
                }

                if (this.OfflineEngine.IsExpired)
                {
                    return true;
                }

                // Copying the engine's id and version here makes the check below compare against
                // the offline cache.
                this.ConnectionCacheID = this.OfflineEngine.CacheID.ToString();
                this.ConnectionCacheVersion = this.OfflineEngine.Version;
            }

            if (String.IsNullOrEmpty(this.ConnectionCacheID))
            {
                return true;
            }

            string cacheID;
            try
            {
                // The database value is compared with the remembered id ignoring case; a different
                // value means security changed.
                cacheID = this.GetConnectionCacheID();
            }
            catch (SocketException ex)
            {
                // Socket failures become one of two exceptions, depending on what LogSilentError
                // returns: UserCancelConnectionException or TryGoOfflineException, each carrying
                // the socket message.
                if (LogManager.LogSilentError(ex))
                {
                    throw new UserCancelConnectionException(ex.Message);
                }

                throw new TryGoOfflineException(ex.Message);
            }

            return StringUtils.AreCaseInsensitiveEquals(this.ConnectionCacheID, cacheID) == false;
        }

        /// <summary>
        /// With caching on, the session has changed when the database's maximum version differs
        /// from the stored version. The base GetMaxSessionVersion returns MinVersion, so derived
        /// classes override it to query the real value.
        /// </summary>
        public override bool HasSessionChanged()
        {
            if (this.CachingEnabled)
            {
                var memCacheId = this.GetMaxSessionVersion();
                return !this.VersionEqual(memCacheId);
            }

            return base.HasSessionChanged();
        }

        /// <summary>
        /// Called on every command built here, just before it runs, so a dialect can adjust
        /// commands in one place.
        /// </summary>
        public virtual void PrepareDbCommand(IDbCommand dbCommand)
        {
        }

        /// <summary>
        /// If the user has no UserInfoID yet, an internal user record is created and security is
        /// reloaded first. Saving stops when that creation fails.
        /// </summary>
        public override void SaveConnectionOverrides(string content)
        {
            if (SecurityManager.UserInfoID == null)
            {
                if (this.Security.CreateInternalUserInfo() == false)
                {
                    return;
                }
                var contentBak = content;
                var result = SecurityManager.LoadSecurity(this);
                // The content passed in is put back into the cache after LoadSecurity, so the
                // cache holds the value being saved.
                ConnectionOverrideCache.Content = contentBak;
            }
            this.SaveConnectionOverridesNoCheck(content);
        }

        /// <summary>
        /// Writes the override content to the user's row in one transaction. Failures are rolled
        /// back, logged and shown as a validation message, not thrown.
        /// </summary>
        private void SaveConnectionOverridesNoCheck(string content)
        {
            using (IDbConnection dbConnection = this.CreateDbConnection())
            {
                dbConnection.Open();
                IDbTransaction dbTransaction = dbConnection.BeginTransaction();
                try
                {
                    string sql = @"
	UPDATE [{0}MSP_UserInfo]
	SET UserSettings = @data{2}
	WHERE ID = @id
	";
                    String authenticationToken = string.Empty;
                    if (this.Security.IsUserAccountSupported)
                    {
                        authenticationToken = @",
		AuthenticationToken = @authenticationToken
";
                    }
                    sql = String.Format(sql, this.SQLTablePrefix, this.Security.IsUserAccountSupported ? "[UserName] = @userName" : "[IntegratedLogin] = @intergratedLogin", authenticationToken);

                    string authenticationTokenString = content;
                    // The hash is a 32-bit value written as text. Empty content stores NULL for
                    // both the data and the token.
                    string hash = String.IsNullOrEmpty(authenticationTokenString) ? null : StringUtils.GetHashCode32(authenticationTokenString).ToString();

                    List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                    IDbDataParameter parameter = this.CreateParameter("@data", String.IsNullOrEmpty(authenticationTokenString) ? (object)DBNull.Value : authenticationTokenString);
                    parameters.Add(parameter);

                    if (this.Security.IsUserAccountSupported)
                    {
                        IDbDataParameter parameter2 = this.CreateParameter("@authenticationToken", String.IsNullOrEmpty(hash) ? (object)DBNull.Value : hash);
                        parameters.Add(parameter2);
                    }

                    parameters.Add(this.CreateParameter("@id", SecurityManager.UserInfoID));

                    this.ExecuteNonQuery(sql, dbTransaction, parameters.ToArray());

                    dbTransaction.Commit();
                }
                catch (Exception ex)
                {
                    Rollback(dbTransaction);
                    LogManager.LogError(ex);
                    UIService.ShowValidationMessage(MsgResources.UnableToSaveConnectionOverridesCrLfCrLf + ex.Message);
                }
            }
        }

        /// <summary>
        /// The bool from the inner SaveConnections is ignored. True means the whole batch was
        /// committed, false means a null array, no connection, or a rolled-back failure.
        /// </summary>
        public override bool SaveConnections(Connection[] connections)
        {
            if (connections == null)
            {
                return false;
            }

            using (IDbConnection dbConnection = this.CreateDbConnection())
            {
                if (dbConnection == null)
                {
                    return false;
                }

                dbConnection.Open();
                using (IDbTransaction dbTransaction = dbConnection.BeginTransaction())
                {
                    try
                    {
                        var result = this.SaveConnections(connections, dbTransaction, SecurityProviderManager.Provider);
                        dbTransaction.Commit();
                        return true;
                    }
                    catch (Exception ex)
                    {
                        Rollback(dbTransaction);
                        LogManager.LogError(ex);
                        UIService.ShowMessage(ex.ToString());
                    }

                    return false;
                }
            }
        }

        /// <summary>
        /// Saves each connection inside the caller's transaction, updating rows that exist and
        /// inserting the rest. It returns true when at least one connection already existed; for
        /// example, two new connections and one existing one give true.
        /// </summary>
        public bool SaveConnections(IEnumerable<Connection> connections, IDbTransaction dbTransaction, ISecurityProvider provider, Guid? repositoryID = null)
        {
            bool containUpgrade = false;
            // The sequence is materialized once so that SaveSession receives the same connections
            // that were saved.
            var connectionList = connections.ToList();
            foreach (var connection in connectionList)
            {
                bool exist = this.ConnectionExists(connection.ID, dbTransaction);
                if (connection.ConnectionType == ConnectionType.ConnectionGroup)
                {
                    // Group roots are checked before their own write so that a duplicate root
                    // throws and the whole transaction rolls back.
                    this.DetectDuplicateRoots(connection, dbTransaction, repositoryID != null ? repositoryID.ToString() : this.RepositoryID, exist);
                }
                if (exist)
                {
                    this.UpdateConnection(connection, dbTransaction, provider, repositoryID);
                }
                else
                {
                    this.InsertConnection(connection, dbTransaction, provider, repositoryID);
                }

                containUpgrade |= exist;
            }

            // Runs after all rows are written and in the same transaction. The base implementation
            // does nothing.
            this.SaveSession(connectionList, dbTransaction);
            return containUpgrade;
        }

        internal virtual void SaveSession(IEnumerable<Connection> connections, IDbTransaction transaction)
        {
        }

        public virtual void SaveDataSourceSettings(DataSourceSettings dataSourceSettings, IDbTransaction dbTransaction)
        {
        }

        /// <summary>
        /// Opens a connection to the given string instead of ConnectionString. Errors are rolled
        /// back and shown, not thrown.
        /// </summary>
        public void SaveDataSourceSettings(DataSourceSettings dataSourceSettings, string connectionString)
        {
            using (IDbConnection dbConnection = this.CreateDbConnection(connectionString))
            {
                if (dbConnection == null)
                {
                    return;
                }
                dbConnection.Open();
                using (IDbTransaction dbTransaction = dbConnection.BeginTransaction())
                {
                    try
                    {
                        this.SaveDataSourceSettings(dataSourceSettings, dbTransaction);
                        dbTransaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        Rollback(dbTransaction);
                        UIService.ShowMessage(ex.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Same flow as the overload above, using the data source's own connection string.
        /// </summary>
        public override void SaveDataSourceSettings(DataSourceSettings dataSourceSettings)
        {
            using (IDbConnection dbConnection = this.CreateDbConnection())
            {
                if (dbConnection == null)
                {
                    return;
                }

                dbConnection.Open();
                using (IDbTransaction dbTransaction = dbConnection.BeginTransaction())
                {
                    try
                    {
                        this.SaveDataSourceSettings(dataSourceSettings, dbTransaction);
                        dbTransaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        Rollback(dbTransaction);
                        UIService.ShowMessage(ex.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when an existing row was updated, false when a new row was inserted, and
        /// null when the connection is null, no database connection could be made, or the save
        /// failed and was rolled back.
        /// </summary>
        public override bool? SaveConnection(Connection connection)
        {
            using (DebugStopwatchManager.Create("SaveConnection", true, ProfilerLevel.Medium))
            {
                if (connection == null)
                {
                    return null;
                }

                using (IDbConnection dbConnection = this.CreateDbConnection())
                {
                    if (dbConnection == null) { return null; }
                    dbConnection.Open();

                    using (var transaction = dbConnection.BeginTransaction())
                    {
                        try
                        {
                            bool result = this.SaveConnections(new[] { connection }, transaction, SecurityProviderManager.Provider);
                            transaction.Commit();
                            return result;
                        }
                        catch (Exception ex)
                        {
                            Rollback(transaction);
                            LogManager.LogError(ex);
                            UIService.ShowMessage(ex.ToString());
                        }

                        return null;
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing when offline or when no user id is known. Empty data deletes the setting;
        /// otherwise the row is updated or inserted.
        /// </summary>
        public override void SaveUserRoamingSettings(UserRoamingSettingType settingType, String cacheId, String data)
        {
            if (OfflineManager.IsOffline)
            {
                return;
            }

            Guid userInfoId = SecurityManager.UserInfoID ?? Guid.Empty;

            if (userInfoId == Guid.Empty)
            {
                return;
            }

            if (string.IsNullOrEmpty(data))
            {
                this.DeleteUserRoamingSettings(userInfoId, settingType);
                return;
            }

            // A missing checksum gets a fresh Guid so later reads with a cacheId can match it.
            if (string.IsNullOrEmpty(cacheId))
            {
                cacheId = Guid.NewGuid().ToString();
            }

            if (this.DoesUserRoamingSettingsExists(settingType))
            {
                this.UpdateUserRoamingSetting(settingType, cacheId, data, userInfoId);
            }
            else
            {
                this.InsertUserRoamingSetting(settingType, cacheId, data, userInfoId);
            }
        }

        /// <summary>
        /// Dump the database schema and send to support.
        /// </summary>
        public void SendSchemaToSupport(string body = null)
        {
            // The schema is generated under a wait dialog, then sent. Any exception is logged and
            // reported, not rethrown.
            try
            {
                string databaseSchemaString = string.Empty;
                UIService.ShowWaitProgress(string.Empty, () => { databaseSchemaString = this.GetSchemaXml(); }, null);

                if (RDMOManager.SendSchemaMessage(databaseSchemaString, body, null))
                {
                    UIService.ShowMessage(MsgResources.YourDatabaseSchemaWasSentToUsForAnalysisThankYou);
                }
            }
            catch (Exception ex)
            {
                LogManager.LogSilentError(ex);
                UIService.ShowErrorMessage(String.Format(MsgResources.SchemaDumpFailedWithErrorXXY, Environment.NewLine, ex.Message), false);
            }
        }

        /// <summary>
        /// Rollback errors are swallowed so the exception that caused the rollback is the one
        /// callers report.
        /// </summary>
        public static void Rollback(IDbTransaction dbTransaction)
        {
            if (dbTransaction == null)
            {
                return;
            }
            try
            {
                dbTransaction.Rollback();
            }
            catch
            {
            }
        }

        /// <summary>
        /// A null or empty array adds nothing, which lets every Execute method accept null
        /// parameters.
        /// </summary>
        protected static void AddParameters(IDbCommand dbCommand, IDbDataParameter[] dbParameters)
        {
            if (dbParameters.IsNullOrEmpty())
            {
                return;
            }

            foreach (IDbDataParameter parameter in dbParameters)
            {
                int result = dbCommand.Parameters.Add(parameter);
            }
        }

        /// <summary>
        /// A NULL column, or a null reader, reads as Guid.Empty instead of null.
        /// </summary>
        protected static Guid ReadGuid(IDataReader dataReader, int columnIndex)
        {
            Guid? value = ReadNullGuid(dataReader, columnIndex);
            if (value.HasValue)
            {
                return value.Value;
            }

            return Guid.Empty;
        }

        /// <summary>
        /// A NULL column reads as 0. A non-null column must hold an int32 value.
        /// </summary>
        protected static int ReadInt(IDataReader dataReader, int columnIndex)
        {
            if (dataReader == null)
            {
                return 0;
            }

            if (dataReader.IsDBNull(columnIndex))
            {
                return 0;
            }

            return dataReader.GetInt32(columnIndex);
        }

        /// <summary>
        /// Uniqueidentifier columns come back as Guid; any other type is parsed from its text form,
        /// which throws if that text is not a Guid.
        /// </summary>
        protected static Guid? ReadNullGuid(IDataReader dataReader, int columnIndex)
        {
            if (dataReader == null)
            {
                return null;
            }

            if (dataReader.IsDBNull(columnIndex))
            {
                return null;
            }

            object value = dataReader.GetValue(columnIndex);
            if (value is Guid)
            {
                return (Guid)value;
            }

            return new Guid(value.ToString());
        }

        protected static string ReadNullString(IDataReader dataReader, int columnIndex)
        {
            if (dataReader == null)
            {
                return null;
            }

            if (dataReader.IsDBNull(columnIndex))
            {
                return null;
            }

            return dataReader.GetString(columnIndex);
        }

        /// <summary>
        /// Unlike CreateParameter, a null value is not turned into DBNull.Value, so callers pass
        /// non-null values or DBNull themselves.
        /// </summary>
        protected void AddParameter(IDbCommand dbCommand, string name, object value)
        {
            if (dbCommand == null) { return; }

            IDbDataParameter parameter = dbCommand.CreateParameter();
            parameter.ParameterName = name;
            parameter.Value = value;
            int result = dbCommand.Parameters.Add(parameter);
        }

        protected virtual void AfterExecuteUpgrade(DatabaseUpgradeAction action)
        {
        }

        /// <summary>
        /// A silent upgrade shows nothing; otherwise the success message is shown.
        /// </summary>
        protected virtual void AfterUpgrade(bool silent)
        {
            if (silent)
            {
                return;
            }

            UIService.ShowMessage(MsgResources.DatabaseUpgradeSuccessful);
        }

        protected virtual void BeforeExecuteUpgrade(DatabaseUpgradeAction action)
        {
        }

        protected virtual void BeforeUpgrade(bool silent)
        {
        }

        /// <summary>
        /// Counts matching rows inside the caller's transaction, so rows inserted earlier in the
        /// same transaction are found.
        /// </summary>
        protected bool ConnectionExists(Guid connectionID, IDbTransaction transaction)
        {
            IDbDataParameter[] parameters = new[]
            {
                CreateParameter("@id", GetGuidValue(connectionID))
            };

            return this.ExecuteScalar(String.Format("SELECT COUNT(*) FROM [{0}Connection] WITH(NOLOCK) WHERE ID = @id", this.SQLTablePrefix), transaction, parameters) > 0;
        }

        protected override SecuritySubDataSource CreateSecuritySubDataSource()
        {
            return new DatabaseSecuritySubDataSource();
        }

        /// <summary>
        /// When version history is supported, the row's current Data and cache version are copied
        /// into the log first. That copy must come before the DELETE because it reads from the row
        /// being removed.
        /// </summary>
        protected virtual void DeleteConnection(Connection connection, IDbTransaction dbTransaction)
        {
            if (this.Log.IsVersionHistorySupported)
            {
                string logSql = String.Format(
                @"INSERT INTO [{0}RecordLog] (ID, ConnectionID, [Version], ActionID, [Timestamp], WindowsUsername, RDMUsername, DataSnapshot)
SELECT NEWID(), ID, ConnectionCacheID, 3, @timestamp, @windowsUsername, @rdmUsername, [Data] FROM [{0}Connection] WITH(NOLOCK)
WHERE ID = @id", SQLTablePrefix);

                List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                parameters.Add(CreateParameter("@timestamp", DateTime.Now.ToUniversalTime()));
                parameters.Add(CreateParameter("@windowsUsername", ToDbValue(SecurityManager.CurrentWindowsUserName)));
                parameters.Add(CreateParameter("@rdmUsername", ToDbValue(SecurityManager.CurrentLoggedUserName)));
                parameters.Add(CreateParameter("@id", GetGuidValue(connection.ID)));

                int result = this.ExecuteNonQuery(logSql, dbTransaction, parameters.ToArray());
            }

            IDbDataParameter[] parameters1 = new[]
            {
                CreateParameter("@id", GetGuidValue(connection.ID))
            };

            this.ExecuteNonQuery(String.Format("DELETE FROM [{0}Connection] WHERE ID = @id", this.SQLTablePrefix), dbTransaction, parameters1);
        }

        /// <summary>
        /// Looks for another group connection in the global or target repository. On insert (update
        /// false) a match throws RootException. On update every other group without this parent is
        /// moved under this root.
        /// </summary>
        protected virtual void DetectDuplicateRoots(Connection root, IDbTransaction dbTransaction, string repositoryId, bool update)
        {
            if (root == null) { return; }
            if (dbTransaction == null)
            {
                return;
            }

            var sql = "SELECT [ID] from [{0}Connection] WHERE [ID] != @id AND [ConnectionType]=@type{1}";
            bool repository = (this.Security != null) && (this.Security.IsRepositorySupported);
            string extra = repository ? @" AND ([RepositoryID] = @global OR [RepositoryID] = @repository)" : string.Empty;
            sql = string.Format(sql, this.SQLTablePrefix, extra);

            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            parameters.Add(CreateParameter("@id", GetGuidValue(root.ID)));
            parameters.Add(CreateParameter("@type", (int)ConnectionType.ConnectionGroup));
            if (repository)
            {
                parameters.Add(CreateParameter("@global", GetGuidValue(ConnectionDefinitionManager.DefaultRepositoryID)));
                parameters.Add(CreateParameter("@repository", string.IsNullOrEmpty(repositoryId) ? ConnectionDefinitionManager.DefaultRepositoryID.ToString() : repositoryId));
            }

            // A match is any other row of the group type, not only other roots; one found id is
            // enough.
            var existingID = this.ExecuteScalar<object>(sql, dbTransaction, parameters.ToArray());

            if (existingID == null || existingID == DBNull.Value)
            {
                return;
            }

            if (!update)
            {
                throw new RootException("Root - Found duplicate");
            }

            // Reparents every other group-type row in scope to the saved root. For example, with
            // root R and groups A and B, both get ParentConnectionId R, and R itself is left
            // unchanged because ParentConnectionId = R is excluded only if already set.
            sql = "UPDATE [{0}Connection] SET [ParentConnectionId] = @id WHERE ([ParentConnectionId] IS NULL OR [ParentConnectionId] != @id) AND [ConnectionType]=@type{1}";
            extra = repository ? @" AND ([RepositoryID] = @global OR [RepositoryID] = @repository)" : string.Empty;
            sql = string.Format(sql, this.SQLTablePrefix, extra);

            parameters = new List<IDbDataParameter>();
            parameters.Add(CreateParameter("@id", GetGuidValue(root.ID)));
            parameters.Add(CreateParameter("@type", (int)ConnectionType.ConnectionGroup));
            if (repository)
            {
                parameters.Add(CreateParameter("@global", GetGuidValue(ConnectionDefinitionManager.DefaultRepositoryID)));
                parameters.Add(CreateParameter("@repository", string.IsNullOrEmpty(repositoryId) ? ConnectionDefinitionManager.DefaultRepositoryID.ToString() : repositoryId));
            }

            this.ExecuteNonQuery(sql, dbTransaction, parameters.ToArray());
        }

        /// <summary>
        /// The base class ignores the timeout; dialects that support a connect-timeout keyword
        /// override this.
        /// </summary>
        protected virtual string GetConectionStringWithTimeout(int timeout)
        {
            return this.ConnectionString;
        }

        /// <summary>
        /// The base returns an empty id, which HasSecurityChanged compares case-insensitively with
        /// the remembered cache id.
        /// </summary>
        protected virtual string GetConnectionCacheID()
        {
            return String.Empty;
        }

        /// <summary>
        /// Runs the root-group query against the given connection string and returns the first
        /// group that decrypts and deserializes, or null.
        /// </summary>
        protected Connection GetInitialConnectionRoot(string connectionString)
        {
            using (DebugStopwatchManager.Create("GetInitialConnectionRoot", true, ProfilerLevel.Medium))
            {
                List<DatabaseConnectionInformation> dbInfoLst = new List<DatabaseConnectionInformation>();
                using (IDbConnection dbConnection = this.CreateDbConnection(connectionString))
                {
                    if (dbConnection == null) { return null; }
                    using (IDbCommand dbCommand = this.CreateDbCommand(DatabaseQuerySql.GetRootGroupSqlV1, dbConnection))
                    {
                        dbConnection.Open();
                        AddParameter(dbCommand, "@type", (int)ConnectionType.ConnectionGroup);
                        this.PrepareDbCommand(dbCommand);
                        using (DebugStopwatchManager.Create(CombineSql(dbCommand.CommandText), true, ProfilerLevel.Detail))
                        {
                            using (IDataReader dataReader = dbCommand.ExecuteReader())
                            {
                                this.LoadDatabaseInformation(dataReader, dbInfoLst);
                            }
                        }
                    }
                }

                var connections = new List<Connection>();
                this.DecryptAndDeserializeConnectionData(dbInfoLst, connections);
                if (connections.Count > 0)
                {
                    return connections[0];
                }
            }

            return null;
        }

        protected virtual string GetMasterConnectionString(string connectionString)
        {
            return connectionString;
        }

        protected virtual byte[] GetMaxSessionVersion()
        {
            return MinVersion;
        }

        /// <summary>
        /// Appends advanced parameters to the connection string, skipping empty entries and entries
        /// with no value. For "Encrypt=true;App=", only "Encrypt=true" is appended after the string
        /// is given a trailing ";".
        /// </summary>
        protected virtual string InjectAdvancedSettings(string connectionString)
        {
            string[] settings = this.AdvancedParameters.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
            if (settings.Length == 0)
            {
                return connectionString;
            }

            connectionString = StringUtils.EnsureTraillingString(connectionString, ";");
            return settings
                .Where(s => !s.Trim().EndsWith("="))
                .Aggregate(connectionString, (a, b) => a + StringUtils.EnsureTraillingString(b, ";"));
        }

        /// <summary>
        /// Inserts one encrypted connection row. Serialization mode is reset before encryption. An
        /// empty encrypted result inserts nothing and raises no error.
        /// </summary>
        protected void InsertConnection(Connection connection, IDbTransaction dbTransaction, ISecurityProvider provider, Guid? repositoryID)
        {
            connection.SerializationMode = SerializationMode.None;
            string connectionData = provider.Encrypt(this, connection);

            if (string.IsNullOrEmpty(connectionData))
            {
                return;
            }

            string sql = @"
INSERT [[[##Table##]]Connection]([ID], [Data])
VALUES (@id, @data)";

            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            parameters.Add(CreateParameter("@id", GetGuidValue(connection.ID)));
            parameters.Add(CreateParameter("@data", connectionData));

            // Advanced data sources also store searchable columns next to Data; the modification
            // times come from GETUTCDATE() in SQL.
            if (this.IsAdvancedDataSource)
            {
                sql = @"
INSERT [[[##Table##]]Connection]([ID], [Data], [SecurityGroup], [Name], [ConnectionType], [ConnectionSubType], [Group], [MetaInformation], [LastModified], [CreationDate], [LastModifiedWindowsUser], [LastModifiedRDMUser][[##RepositoryID##]])
VALUES (@id, @data, @securityGroup, @name, @type, @subType, @group, @metainfo, GETUTCDATE(), GETUTCDATE(), @windowsUsername, @rdmUsername[[##RepositoryIDParam##]])";

                object securityGroup = connection.SecurityGroup;
                if (StringUtils.ToGuid(securityGroup) == Guid.Empty)
                {
                    securityGroup = DBNull.Value;
                }

                parameters.Add(CreateParameter("@securityGroup", securityGroup));
                parameters.Add(CreateParameter("@name", connection.Name));
                parameters.Add(CreateParameter("@type", connection.ConnectionType));
                parameters.Add(CreateParameter("@subType", connection.ConnectionSubType));
                parameters.Add(CreateParameter("@group", connection.Group));
                parameters.Add(CreateParameter("@metainfo", RDMOBusinessHelper.GetMetaDataString(connection)));
                parameters.Add(CreateParameter("@timestamp", DateTime.Now.ToUniversalTime()));
                parameters.Add(CreateParameter("@windowsUsername", ToDbValue(SecurityManager.CurrentWindowsUserName)));
                parameters.Add(CreateParameter("@rdmUsername", ToDbValue(SecurityManager.CurrentLoggedUserName)));
                this.AddAdvancedSessionField(connection, parameters);
                // The repository placeholders become either a column plus a parameter or nothing,
                // so the column list and the value list always get the same number of entries.
                if (this.Security != null && this.Security.IsRepositorySupported)
                {
                    sql = sql.Replace("[[##RepositoryID##]]", ",[RepositoryID]");
                    sql = sql.Replace("[[##RepositoryIDParam##]]", ", @repositoryId");
                    parameters.Add(CreateParameter("@repositoryId", this.GetOriginalRepositoryId(connection, repositoryID)));
                }
                else
                {
                    sql = sql.Replace("[[##RepositoryID##]]", string.Empty);
                    sql = sql.Replace("[[##RepositoryIDParam##]]", string.Empty);
                }
            }

            // The table prefix is replaced last because the bracketed templates above still
            // contain the placeholder.
            sql = sql.Replace("[[##Table##]]", this.SQLTablePrefix);

            int result = this.ExecuteNonQuery(sql, dbTransaction, parameters.ToArray());
        }

        /// <summary>
        /// Turns the settings row into DataSourceSettings. No row gives fresh settings. An empty
        /// Data column saves and returns defaults. A missing DBID gets a new upper-case Guid that
        /// is saved. Unreadable data is logged and gives fresh settings without saving.
        /// </summary>
        protected virtual DataSourceSettings ProcessDataSourceSettings(DataTable dataTable)
        {
            if (dataTable.Rows.Count == 0)
            {
                return DataSourceManager.CreateNewDataSourceSettings();
            }

            // The connection cache id is updated from the settings row even when the Data column
            // turns out to be empty.
            this.ConnectionCacheID = dataTable.Rows[0][CACHE_CONNECTION_ID_FIELD].ToString();

            var dataString = dataTable.Rows[0]["Data"].ToString();
            if (string.IsNullOrEmpty(dataString))
            {
                var defaultValue = DataSourceManager.CreateNewDataSourceSettings();

                this.SaveDataSourceSettings(defaultValue);

                return defaultValue;
            }

            try
            {
                DataSourceSettings result = SerializationManager.LoadObjectFromString<DataSourceSettings>(dataString, false);

                if (string.IsNullOrEmpty(result.DBID))
                {
                    result.DBID = Guid.NewGuid().ToString().ToUpperInvariant();
                    this.SaveDataSourceSettings(result);
                }

                return result;
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex.ToString());
                if (OptionManager.Options.DebugLevel > 0)
                {
                    UIService.ShowErrorMessage(dataString, false);
                }
                return DataSourceManager.CreateNewDataSourceSettings();
            }
        }

        /// <summary>
        /// Updates one encrypted connection row in the caller's transaction; empty encrypted data
        /// updates nothing. On advanced sources it also refreshes the searchable columns and, with
        /// repositories, limits the WHERE clause to the row's repository.
        /// </summary>
        protected void UpdateConnection(Connection connection, IDbTransaction dbTransaction, ISecurityProvider provider, Guid? repositoryID)
        {
            connection.SerializationMode = SerializationMode.None;
            string connectionData = provider.Encrypt(this, connection);

            if (string.IsNullOrEmpty(connectionData))
            {
                return;
            }

            string sql = @"
UPDATE [[[##Table##]]Connection]
SET Data = @data
WHERE ID = @id";

            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            parameters.Add(CreateParameter("@data", connectionData));

            // The repository branch adds @id itself, so this flag keeps it from being added a
            // second time below.
            bool addID = true;

            if (this.IsAdvancedDataSource)
            {
                sql = @"
UPDATE [[[##Table##]]Connection]
SET [Data] = @data, [SecurityGroup] = @securityGroup, [Name] = @name, [ConnectionType] = @type, [ConnectionSubType] = @subType, [Group] = @group, [MetaInformation] = @metainfo, [LastModified] = getutcdate()[[##RepositoryID##]], [LastModifiedWindowsUser] = @windowsUsername, [LastModifiedRDMUser] = @rdmUsername[[##EffectiveDateUpdate##]]
WHERE ID = @id";

                object securityGroup = connection.SecurityGroup;
                if (StringUtils.ToGuid(securityGroup) == Guid.Empty)
                {
                    securityGroup = DBNull.Value;
                }

                parameters.Add(CreateParameter("@securityGroup", securityGroup));
                parameters.Add(CreateParameter("@name", connection.Name));
                parameters.Add(CreateParameter("@type", connection.ConnectionType));
                parameters.Add(CreateParameter("@subType", connection.ConnectionSubType));
                parameters.Add(CreateParameter("@group", connection.Group));
                parameters.Add(CreateParameter("@metainfo", RDMOBusinessHelper.GetMetaDataString(connection)));
                parameters.Add(CreateParameter("@timestamp", DateTime.Now.ToUniversalTime()));
                parameters.Add(CreateParameter("@windowsUsername", ToDbValue(SecurityManager.CurrentWindowsUserName)));
                parameters.Add(CreateParameter("@rdmUsername", ToDbValue(SecurityManager.CurrentLoggedUserName)));
                AddAdvancedSessionField(connection, parameters);

                // When permissions changed, the override column is set to -1 in the same UPDATE;
                // otherwise the placeholder is removed.
                if (this.Security != null && this.Security.IsPermissionChangedSupported && connection.PermissionChanged)
                {
                    sql = sql.Replace("[[##EffectiveDateUpdate##]]", string.Format(", {0} = -1", SecuritySubDataSource.DataSourceColumnNameOverride));
                    parameters.Add(CreateParameter("@" + SecuritySubDataSource.DataSourceColumnNameOverride, GetGuidValue(Guid.NewGuid())));
                }
                else
                {
                    sql = sql.Replace("[[##EffectiveDateUpdate##]]", string.Empty);
                }

                // The UPDATE is wrapped so it matches only rows in the target repository, or
                // repository-less rows whose original repository is empty or the default. A row in
                // another repository is then not updated, and no error is raised.
                if (this.Security != null && this.Security.IsRepositorySupported)
                {
                    string repositorySql = @"[[##UpdateStatement##]]
AND ([RepositoryID] = @repositoryId OR ([RepositoryID] IS NULL[[##OriginalRepositoryIDCondition##]]))";
                    string originalRepositoryCondition = IsOriginalRepositoryIDSupported ? " AND ([OriginalRepositoryID] IS NULL OR [OriginalRepositoryID] = @defaultRepositoryId)" : string.Empty;

                    sql = repositorySql.Replace("[[##OriginalRepositoryIDCondition##]]", originalRepositoryCondition).Replace("[[##UpdateStatement##]]", sql);
                    sql = sql.Replace("[[##RepositoryID##]]", string.Format(", [RepositoryID] = {0}", "@repositoryId"));
                    parameters.Add(CreateParameter("@repositoryId", this.GetOriginalRepositoryId(connection, repositoryID)));
                    parameters.Add(CreateParameter("@id", this.GetGuidValue(connection.ID)));
                    addID = false;
                    parameters.Add(CreateParameter("@defaultRepositoryId", ConnectionDefinitionManager.DefaultRepositoryID));
                }
                else
                {
                    sql = sql.Replace("[[##RepositoryID##]]", string.Empty);
                }
            }

            if (addID)
            {
                parameters.Add(CreateParameter("@id", GetGuidValue(connection.ID)));
            }

            sql = sql.Replace("[[##Table##]]", this.SQLTablePrefix);

            int result = this.ExecuteNonQuery(sql, dbTransaction, parameters.ToArray());
        }
        /// <summary>
        /// Picks the repository a saved row belongs to: templates go to the global repository, then
        /// an explicit id, then this data source's id, and the default repository when that is
        /// blank.
        /// </summary>
        private object GetOriginalRepositoryId(Connection connection, Guid? repositoryID)
        {
            if (connection.IsTemplate)
            {
                return RepositoryManager.GlobalRepositoryID;
            }

            if (repositoryID != null)
            {
                return repositoryID.Value;
            }

            if (string.IsNullOrWhiteSpace(this.RepositoryID))
            {
                return ConnectionDefinitionManager.DefaultRepositoryID;
            }

            return this.RepositoryID;
        }
        /// <summary>
        /// The parameter is always added, as NULL unless a connection password is set, so every
        /// advanced insert and update carries it.
        /// </summary>
        private void AddAdvancedSessionField(Connection connection, List<IDbDataParameter> parameters)
        {
            string connectionPasswordConnectionField = null;
            if (!string.IsNullOrEmpty(SecurityManager.ConnectionUnsafePassword))
            {
                connectionPasswordConnectionField = EncryptConnectionPasswordConnectionField(connection.GetPasswordConnectionField(false));
            }

            parameters.Add(CreateParameter("@connectionPasswordConnectionField", connectionPasswordConnectionField));
        }
        /// <summary>
        /// Writes debug lines for the cache version and the split between rows read from the
        /// database and unchanged key entries. The cache lines appear only with multithread loading
        /// and caching both on.
        /// </summary>
        private void LogConnectionCount(int count, List<Connection> connections)
        {
            if (IsMultiThreadLoadingEnabled)
            {
                if (this.CachingEnabled)
                {
                    LogManager.LogDebug(DebugStopwatchManager.IndentMessage("Connections from memory cache {0}", StringUtils.ByteArrayToHexString(this.ConnectionCacheVersion)), DebugLevel.GetConnections, false);
                }
            }

            LogManager.LogDebug(DebugStopwatchManager.IndentMessage("Connections from database {0}", connections.Count - count), DebugLevel.GetConnections, false);

            if (IsMultiThreadLoadingEnabled)
            {
                if (this.CachingEnabled)
                {
                    LogManager.LogDebug(DebugStopwatchManager.IndentMessage("Connections from memory cache... {0}", count), DebugLevel.GetConnections, false);
                }
            }
        }
        /// <summary>
        /// Reads the intelligent-cache result set into key-only Connection entries marked
        /// Unchanged. It advances the reader only when caching is enabled, keeping the result-set
        /// order in step with AddCacheFilter.
        /// </summary>
        private void ExtractIntelligentCacheKeys(IDataReader dataReader, List<Connection> intelligentCacheKeys)
        {
            if (dataReader == null) { return; }
            if (intelligentCacheKeys == null) { return; }
            if (!this.CachingEnabled) { return; }

            // If there is no further result set, the list stays empty and no error is raised.
            if (dataReader.NextResult())
            {
                int securityGroupIdordinal = dataReader.GetOrdinal("SecurityGroup");
                int connectionIdOrdinal = dataReader.GetOrdinal("ID");
                int connectionTypeIdOrdinal = dataReader.GetOrdinal("ConnectionType");
                int connectionGroupOrdinal = dataReader.GetOrdinal("Group");

                while (dataReader.Read())
                {
                    Guid? securityGroupId = ReadNullGuid(dataReader, securityGroupIdordinal);
                    var connection = new Connection();
                    connection.ID = ReadGuid(dataReader, connectionIdOrdinal);
                    connection.IntelligentCacheAction = IntelligentCacheAction.Unchanged;
                    connection.ConnectionType = (ConnectionType)ReadInt(dataReader, connectionTypeIdOrdinal);
                    connection.Group = ReadNullString(dataReader, connectionGroupOrdinal);
                    if (securityGroupId != null)
                    {
                        connection.SecurityGroup = securityGroupId.Value.ToString();
                    }
                    intelligentCacheKeys.Add(connection);
                }
            }
        }

        /// <summary>
        /// Reads the maximum version from the next result set. Disabled caching, a missing set, no
        /// row or NULL all give MinVersion; with caching off the reader is not advanced.
        /// </summary>
        private byte[] GetSessionVersion(IDataReader dataReader)
        {
            if (dataReader == null) { return MinVersion; }
            if (!this.CachingEnabled) { return MinVersion; }

            if (dataReader.NextResult())
            {
                if (dataReader.Read())
                {
                    if (dataReader[0] == DBNull.Value)
                    {
                        return MinVersion;
                    }
                    return ConvertVersionToBytes(dataReader[0]);
                }
            }

            return MinVersion;
        }

        /// <summary>
        /// Guid.Empty means the check was not made (no reader, no repository support, or no further
        /// result set). Null means the check returned no row or NULL, which GetConnections treats
        /// as a missing repository.
        /// </summary>
        private Guid? GetDatabaseOriginalRepositoryID(IDataReader dataReader)
        {
            if (dataReader == null)
            {
                return Guid.Empty;
            }

            if (!Security.IsRepositorySupported)
            {
                return Guid.Empty;
            }

            if (dataReader.NextResult())
            {
                if (dataReader.Read())
                {
                    if (dataReader[0] == DBNull.Value)
                    {
                        return null;
                    }

                    // The CAST in AddRepositoryCheck makes the default-repository row a
                    // uniqueidentifier, so this unboxing gets a Guid either way.
                    return (Guid)dataReader[0];
                }
                return null;
            }

            return Guid.Empty;
        }

        /// <summary>
        /// Encrypts with the user's connection password; without one it returns an empty string.
        /// </summary>
        private static string EncryptConnectionPasswordConnectionField(string data)
        {
            if (string.IsNullOrEmpty(SecurityManager.ConnectionUnsafePassword))
            {
                return string.Empty;
            }
            return EncryptionUtils.Encrypt(data, SecurityManager.ConnectionUnsafePassword);
        }

        /// <summary>
        /// The "(SQL)" prefix marks profiler entries that carry raw SQL text.
        /// </summary>
        private static string CombineSql(string sql)
        {
            return "(SQL)" + sql;
        }

        /// <summary>
        /// Both DBLoginPassword accessors use this same value, so what the setter stores is what
        /// the getter reverses.
        /// </summary>
        private static string GetFixPasswordKey()
        {
            return "PLACEHOLDER_FIX_PASSWORD_KEY";
        }

        /// <summary>
        /// Maps a null string to DBNull.Value; an empty string is kept as it is.
        /// </summary>
        private static object ToDbValue(string value)
        {
            if (value == null)
            {
                return DBNull.Value;
            }

            return value;
        }

        /// <summary>
        /// Null and empty statements are returned unchanged so the upgrade script does not throw on
        /// them.
        /// </summary>
        private static string TrimStatement(string statement)
        {
            if (string.IsNullOrEmpty(statement))
            {
                return statement;
            }

            return statement.Trim();
        }

        /// <summary>
        /// With debugging enabled, logs every row that still has no Connection with its id, data
        /// length and whether it was decrypted.
        /// </summary>
        private static void LogConnectionInformation(DatabaseConnectionInformation information)
        {
            if (IsMultiThreadLoadingEnabled)
            {
                if (OptionManager.Options.IsDebugLevel(DebugLevel.ConnectionData))
                {
                    if (information.Connection == null)
                    {
                        string data = information.Data;
                        if (string.IsNullOrEmpty(data))
                        {
                            data = information.Value;
                        }
                        string dataInfo = string.IsNullOrEmpty(data) ? "null" : data.Length + " chars";
                        LogManager.LogDebug(string.Format("|*{0}|*{1}|*{2}", information.ConnectionID, dataInfo, string.IsNullOrEmpty(information.Data) ? "not defrypted" : "defrypted"), DebugLevel.ConnectionData, false);
                    }
                }
            }
        }

        /// <summary>
        /// Null is always sent as DBNull; an empty string is sent as DBNull too unless the flag is
        /// false.
        /// </summary>
        private object GetNullableString(string val, bool isEmptyStringAsNull = true)
        {
            if (val == null)
            {
                return DBNull.Value;
            }
            if (isEmptyStringAsNull)
            {
                if (val == String.Empty)
                {
                    return DBNull.Value;
                }
            }
            return val;
        }

        /// <summary>
        /// Builds a single-result query for one repository. All cache and check placeholders are
        /// removed, so the reader returns only the main row set.
        /// </summary>
        private IDbCommand GetRepositoryConnectionsDbCommand(IDbConnection dbConnection, Guid repositoryID)
        {
            if (dbConnection == null) { return null; }

            IDbCommand command = this.CreateDbCommand(DatabaseQuerySql.LoadConnectionsV1, dbConnection);
            string clausePrefix = " WHERE ";
            this.AddAdvancedColumns(command);
            this.AddRepositoryIdFilter(command, ref clausePrefix, repositoryID);

            // Removing [[##WHERE##]] after the repository filter keeps the WHERE clause added by
            // AddRepositoryIdFilter as the only one.
            String sql = command.CommandText.Replace("[[##WHERE##]]", string.Empty);
            sql = sql.Replace("[[##IntelligentCache##]]", string.Empty);
            sql = sql.Replace("[[##MaxVersion##]]", string.Empty);
            sql = sql.Replace("[[##RepositoryCheck##]]", string.Empty);
            sql = sql.Replace("[[##Table##]]", this.SQLTablePrefix);
            command.CommandText = sql;

            this.PrepareDbCommand(command);
            return command;
        }

        /// <summary>
        /// Builds the main load query and opens the connection. The order of the filter calls
        /// matters because each one replaces placeholders that earlier calls inserted.
        /// </summary>
        private IDbCommand GetConnectionsDbCommand(IDbConnection dbConnection, bool ignoreCache = false)
        {
            if (dbConnection == null) { return null; }

            dbConnection.Open();

            IDbCommand command = this.CreateDbCommand(DatabaseQuerySql.LoadConnectionsV1, dbConnection);
            string clausePrefix = " WHERE ";
            this.AddAdvancedColumns(command);
            // The main-table filter runs before AddCacheFilter, so it replaces only the
            // placeholder in the main FROM and switches clausePrefix to " AND " for the cache
            // condition.
            this.AddRepositoryFilter(command, ref clausePrefix, ignoreCache, "c");
            this.AddCacheFilter(command, ref clausePrefix, ignoreCache);

            // This second call fills the [[##RepositoryID##]] that AddCacheFilter inserted into
            // the key query, which already has its own WHERE.
            string keysClausePrefix = " AND ";
            this.AddRepositoryFilter(command, ref keysClausePrefix, ignoreCache, "k");
            this.AddRepositoryCheck(command, ignoreCache);

            // The table prefix is applied last because the cache and repository texts inserted
            // above carry their own [[##Table##]] markers.
            command.CommandText = command.CommandText.Replace("[[##Table##]]", this.SQLTablePrefix);

            this.PrepareDbCommand(command);
            return command;
        }

        /// <summary>
        /// Replaces the command text with the advanced SELECT. Each count subquery is added only
        /// when its Support flag is on, and LoadDatabaseInformation reads a column under the same
        /// flags.
        /// </summary>
        private void AddAdvancedColumns(IDbCommand command)
        {
            if (command == null) { return; }
            if (!this.IsAdvancedDataSource) { return; }

            string sql = @"
SELECT c.[ID], c.[Data], c.[SecurityGroup][[##AttachmentCount##]][[##AttachmentPrivateCount##]][[##HandbookCount##]]
FROM [[[##Table##]]Connection] c WITH(NOLOCK)[[##RepositoryID##]][[##WHERE##]]
[[##IntelligentCache##]]
[[##MaxVersion##]]
[[##RepositoryCheck##]]";
            sql = sql.Replace("[[##AttachmentCount##]]", this.SupportAttachmentCount ? ", (SELECT COUNT(*) FROM [[[##Table##]]Attachment] a WITH(NOLOCK) WHERE a.[ConnectionID] = c.[ID] AND a.[IsPrivate] = 0) AS [AttachmentCount]" : string.Empty);
            sql = sql.Replace("[[##AttachmentPrivateCount##]]", this.SupportAttachmentCount ? ", (SELECT COUNT(*) FROM [[[##Table##]]Attachment] a WITH(NOLOCK) WHERE a.[ConnectionID] = c.[ID] AND a.[IsPrivate] = 1) AS [AttachmentPrivateCount]" : string.Empty);
            sql = sql.Replace("[[##HandbookCount##]]", this.SupportHandbookCount ? ", (SELECT COUNT(*) FROM [[[##Table##]]Handbook] h WITH(NOLOCK) WHERE h.[ConnectionID] = c.[ID]) AS [HandbookCount]" : string.Empty);
            command.CommandText = sql;
        }

        /// <summary>
        /// With caching on, the main query returns only rows newer than the cached version, and a
        /// key query returns the ids of older rows. Otherwise all cache placeholders are removed
        /// and every row is returned in full.
        /// </summary>
        private void AddCacheFilter(IDbCommand command, ref string clausePrefix, bool ignoreCache = false)
        {
            if (command == null) { return; }
            if (!this.IsAdvancedDataSource) { return; }

            if (this.CachingEnabled && !ignoreCache)
            {
                object version = ConvertVersionFromBytes(this.ConnectionCacheVersion);
                AddParameter(command, "@cacheVersion", version);
                // A cache still at MinVersion uses MaxVersion as the key limit. For example, a
                // cache at version 100 gets full rows above 100 and keys for rows at 100 or below.
                AddParameter(command, "@cacheMaxVersion", this.VersionEqual(MinVersion) ? (object)ConvertVersionFromBytes(MaxVersion) : version);

                // The main filter uses clausePrefix, so it becomes a WHERE or an AND depending on
                // whether the repository filter already added a WHERE.
                string cacheSql = command.CommandText.Replace("[[##WHERE##]]", clausePrefix + "c.[ConnectionCacheID] > @cacheVersion");
                cacheSql = cacheSql.Replace("[[##MaxVersion##]]", this.SQLMaxVersion);
                cacheSql = cacheSql.Replace("[[##IntelligentCache##]]", @";
SELECT k.[SecurityGroup], k.[ID], k.[ConnectionType], k.[Group]
FROM [[[##Table##]]Connection] k WITH(NOLOCK)
WHERE k.[ConnectionCacheID] <= @cacheMaxVersion[[##RepositoryID##]]");
                command.CommandText = cacheSql;
                clausePrefix = " AND ";
                return;
            }

            // Without caching, none of the extra result sets exist, so the reader then holds the
            // main rows and possibly the repository check.
            string sql = command.CommandText.Replace("[[##WHERE##]]", string.Empty);
            sql = sql.Replace("[[##IntelligentCache##]]", string.Empty);
            sql = sql.Replace("[[##MaxVersion##]]", string.Empty);
            command.CommandText = sql;
        }

        /// <summary>
        /// Adds a final result set used to confirm that the current repository exists. A
        /// non-default id selects it from the Repository table and returns no row if it is missing;
        /// the default repository returns its id through a CAST.
        /// </summary>
        private void AddRepositoryCheck(IDbCommand command, bool ignoreCache = false)
        {
            if (command == null) { return; }
            if (!this.IsAdvancedDataSource) { return; }

            if (this.Security == null || !this.Security.IsRepositorySupported || ignoreCache)
            {
                command.CommandText = command.CommandText.Replace("[[##RepositoryCheck##]]", string.Empty);
                return;
            }

            if (!string.IsNullOrEmpty(this.RepositoryID))
            {
                if (this.RepositoryID != ConnectionDefinitionManager.DefaultRepositoryID.ToString())
                {
                    command.CommandText = command.CommandText.Replace("[[##RepositoryCheck##]]", @";
SELECT r.[ID] FROM [[[##Table##]]Repository] r WITH(NOLOCK) WHERE r.[ID] = @currentRepositoryId");
                    AddParameter(command, "@currentRepositoryId", this.RepositoryID);
                    return;
                }
            }

            // Reached for an empty or default repository id, so the check always returns one row.
            command.CommandText = command.CommandText.Replace("[[##RepositoryCheck##]]", @";
SELECT CAST(@currentRepositoryId AS UNIQUEIDENTIFIER)");
            AddParameter(command, "@currentRepositoryId", ConnectionDefinitionManager.DefaultRepositoryID);
        }

        /// <summary>
        /// Restricts the main query to one repository plus repository-less rows whose original
        /// repository is empty or the default.
        /// </summary>
        private void AddRepositoryIdFilter(IDbCommand command, ref string clausePrefix, Guid repositoryID)
        {
            if (command == null) { return; }
            if (!this.IsAdvancedDataSource) { return; }

            if (this.Security == null || !this.Security.IsRepositorySupported)
            {
                command.CommandText = command.CommandText.Replace("[[##RepositoryID##]]", string.Empty);
                return;
            }

            // AND binds tighter than OR, so this reads: the repository matches, or the repository
            // is NULL and the original repository is empty or the default.
            command.CommandText = command.CommandText.Replace("[[##RepositoryID##]]", clausePrefix + "(c.[RepositoryID] = @repositoryId OR c.[RepositoryID] IS NULL AND (c.[OriginalRepositoryID] IS NULL OR c.[OriginalRepositoryID] = @defaultRepositoryId))");
            AddParameter(command, "@defaultRepositoryId", ConnectionDefinitionManager.DefaultRepositoryID.ToString());
            AddParameter(command, "@repositoryId", repositoryID);
            clausePrefix = " AND ";
        }

        /// <summary>
        /// Limits a query alias to the current, global and repository-less rows, where
        /// repository-less rows must have an empty or default original repository. A non-Guid
        /// RepositoryID falls back to the default repository.
        /// </summary>
        private void AddRepositoryFilter(IDbCommand command, ref string clausePrefix, bool ignoreCache = false, string alias = "c")
        {
            if (command == null) { return; }
            if (!this.IsAdvancedDataSource) { return; }

            if (this.Security == null || !this.Security.IsRepositorySupported || ignoreCache)
            {
                command.CommandText = command.CommandText.Replace("[[##RepositoryID##]]", string.Empty);
                return;
            }

            command.CommandText = command.CommandText.Replace("[[##RepositoryID##]]", string.Format("{0}({1}.[RepositoryID] = @repositoryId OR {1}.[RepositoryID] = @globalRepositoryId OR {1}.[RepositoryID] IS NULL AND ({1}.[OriginalRepositoryID] IS NULL OR {1}.[OriginalRepositoryID] = @defaultRepositoryId))", clausePrefix, alias));
            // Alias "c" adds the plain parameter names; any other alias gets its name appended, so
            // "k" adds @repositoryIdk and the others.
            string suffix = alias == "c" ? string.Empty : alias;
            AddParameter(command, "@defaultRepositoryId" + suffix, ConnectionDefinitionManager.DefaultRepositoryID);
            Guid repositoryID = StringUtils.IsGuid(this.RepositoryID) ? new Guid(this.RepositoryID) : ConnectionDefinitionManager.DefaultRepositoryID;
            AddParameter(command, "@repositoryId" + suffix, repositoryID);
            AddParameter(command, "@globalRepositoryId" + suffix, RepositoryManager.GlobalRepositoryID);
            clausePrefix = " AND ";
        }

        /// <summary>
        /// Fills connections from the raw rows, adding only entries that end up with a Connection.
        /// Rows that fail to decrypt or deserialize are left out.
        /// </summary>
        private void DecryptAndDeserializeConnectionData(List<DatabaseConnectionInformation> dbInformationList, List<Connection> connections)
        {
            //Decrypt and deserialize must be done outside of the "using" block otherwise it keeps a hold in the database and it cannot do a status check "select" on the database while "deserializing" data.
            Connection[] connectionData = DatabaseConnectionInformation.DecryptAndDeserializeData(this, dbInformationList);
            ISecurityProvider securityProvider = this.SecurityProvider;
            foreach (DatabaseConnectionInformation information in dbInformationList)
            {
                LogConnectionInformation(information);
                information.SecurityProvider = securityProvider;
                // Rows already deserialized by the batch call above are kept as they are; the rest
                // are decrypted here one by one.
                if (this.DecryptAndDeserializeInformation(information))
                {
                    if (information.Connection != null)
                    {
                        connections.Add(information.Connection);
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when the entry holds a usable Connection. With multithread loading off, or
        /// when no Connection exists yet, it decrypts and deserializes here and returns false if
        /// either step leaves nothing.
        /// </summary>
        private bool DecryptAndDeserializeInformation(DatabaseConnectionInformation information)
        {
            if (!IsMultiThreadLoadingEnabled || information.Connection == null)
            {
                bool logDebug = information.Connection == null && OptionManager.Options.IsDebugLevel(DebugLevel.ConnectionData);
                information.DecryptData(this, true);
                if (logDebug)
                {
                    LogManager.LogDebug(string.Format("Decrypt |*{0}", string.IsNullOrEmpty(information.Data) ? "failed" : "succeeded"), DebugLevel.ConnectionData, false);
                }

                if (string.IsNullOrEmpty(information.Data))
                {
                    return false;
                }

                information.DeserializeData(false);
                if (logDebug)
                {
                    LogManager.LogDebug(string.Format("Deserialize |*{0}", information.Connection == null ? "failed" : "succeeded"), DebugLevel.ConnectionData, false);
                }

                if (information.Connection == null)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Reads result sets in the order the command emits them: main rows, intelligent-cache
        /// keys, maximum version, then repository check. Each helper advances the reader only under
        /// the same conditions that added its set.
        /// </summary>
        private List<DatabaseConnectionInformation> ReadDatabaseInformation(IDbCommand dbCommand, out List<Connection> intelligentCacheKeys, out byte[] maxVersion, out int count, out Guid? originalRepositoryID)
        {
            count = 0;
            intelligentCacheKeys = new List<Connection>();
            maxVersion = MinVersion;
            originalRepositoryID = null;
            List<DatabaseConnectionInformation> dbInformationList = new List<DatabaseConnectionInformation>();
            if (dbCommand == null) { return dbInformationList; }

            using (IDataReader dataReader = dbCommand.ExecuteReader())
            {
                this.LoadDatabaseInformation(dataReader, dbInformationList);

                // The count records how many entries in the list are key entries before decrypted
                // rows are appended.
                if (this.CachingEnabled)
                {
                    this.ExtractIntelligentCacheKeys(dataReader, intelligentCacheKeys);
                    count = intelligentCacheKeys.Count;
                }

                // Both reads are made while the reader is still open, because they use NextResult
                // on it.
                maxVersion = this.GetSessionVersion(dataReader);
                originalRepositoryID = this.GetDatabaseOriginalRepositoryID(dataReader);
            }

            return dbInformationList;
        }

        /// <summary>
        /// Turns each row into a DatabaseConnectionInformation holding the raw data and counts.
        /// Column ordinals are looked up once, so every Support flag that is true needs its column
        /// in the SELECT, or GetOrdinal throws.
        /// </summary>
        private void LoadDatabaseInformation(IDataReader dataReader, List<DatabaseConnectionInformation> list)
        {
            if (dataReader == null)
            {
                return;
            }
            if (list == null)
            {
                return;
            }

            using (DebugStopwatchManager.Create("LoadDatabaseInformation", true, ProfilerLevel.Medium))
            {
                int idOrdinal = dataReader.GetOrdinal("ID");
                int dataOrdinal = dataReader.GetOrdinal("Data");

                int attachmentOrdinal = this.SupportAttachmentCount ? dataReader.GetOrdinal("AttachmentCount") : -1;
                int attachmentPrivateOrdinal = this.SupportAttachmentCount ? dataReader.GetOrdinal("AttachmentPrivateCount") : -1;
                int todoOrdinal = this.SupportTodoOpenCount ? dataReader.GetOrdinal("TodoOpenCount") : -1;
                int securityGroupOrdinal = this.IsAdvancedDataSource ? dataReader.GetOrdinal("SecurityGroup") : -1;
                int handbookOrdinal = this.SupportHandbookCount ? dataReader.GetOrdinal("HandbookCount") : -1;

                ISecurityProvider securityProvider = this.SecurityProvider;
                while (dataReader.Read())
                {
                    DatabaseConnectionInformation dbInformation = new DatabaseConnectionInformation();
                    dbInformation.ConnectionID = ReadGuid(dataReader, idOrdinal);
                    string data;
                    try
                    {
                        // A row whose Data cannot be read as a string, such as NULL, is logged and
                        // skipped instead of failing the whole load.
                        data = dataReader.GetString(dataOrdinal);
                    }
                    catch (Exception ex)
                    {
                        LogManager.LogDebug(ex);
                        continue;
                    }

                    // A byte-order mark is stripped so later deserialization sees plain XML text.
                    dbInformation.Value = SerializationManager.RemoveBOM(data);
                    if (this.SupportAttachmentCount)
                    {
                        dbInformation.AttachmentCount = ReadInt(dataReader, attachmentOrdinal);
                        dbInformation.AttachmentPrivateCount = ReadInt(dataReader, attachmentPrivateOrdinal);
                    }

                    if (this.SupportTodoOpenCount)
                    {
                        dbInformation.TodoOpenCount = ReadInt(dataReader, todoOrdinal);
                    }

                    if (this.SupportHandbookCount)
                    {
                        dbInformation.HandbookCount = ReadInt(dataReader, handbookOrdinal);
                    }

                    if (this.IsAdvancedDataSource)
                    {
                        dbInformation.SecurityGroup = ReadNullGuid(dataReader, securityGroupOrdinal);
                    }

                    dbInformation.SecurityProvider = securityProvider;
                    list.Add(dbInformation);
                }
            }
        }

        /// <summary>
        /// Deletes every row of this type for the user; with no match nothing happens.
        /// </summary>
        private void DeleteUserRoamingSettings(Guid userInfoId, UserRoamingSettingType settingType)
        {
            using (IDbConnection dbConnection = this.CreateDbConnection())
            {
                dbConnection.Open();
                string sql =
                    @"DELETE [MSP_UserRoamingSettings] WITH(ROWLOCK) WHERE (UserInfoID = @userInfoID AND Type = @type)";

                IDbDataParameter[] parameters = new[]
                {
                    CreateParameter("@userInfoID", GetGuidValue(userInfoId)),
                    CreateParameter("@type", (int)settingType)
                };

                var updateCount = this.ExecuteNonQuery(sql, parameters);
            }
        }

        /// <summary>
        /// Checks whether a row exists for the current user from SecurityManager, which is where
        /// SaveUserRoamingSettings takes its userInfoId.
        /// </summary>
        private bool DoesUserRoamingSettingsExists(UserRoamingSettingType settingType)
        {
            using (IDbConnection dbConnection = this.CreateDbConnection())
            {
                dbConnection.Open();

                string sql =
                    @"SELECT COUNT(*) FROM [MSP_UserRoamingSettings] WITH(NOLOCK) WHERE (UserInfoID = @userInfoID) AND (Type = @type)";

                IDbDataParameter[] parameters = new[]
                {
                    CreateParameter("@userInfoID", GetGuidValue(SecurityManager.UserInfoID)),
                    CreateParameter("@type", (int)settingType)
                };

                var count = this.ExecuteScalar(sql, parameters);
                return count > 0;
            }
        }

        /// <summary>
        /// Inserts a new setting row with a database-generated id and UTC timestamp.
        /// </summary>
        private void InsertUserRoamingSetting(UserRoamingSettingType settingType, String cacheId, String data, Guid userInfoId)
        {
            using (IDbConnection dbConnection = this.CreateDbConnection())
            {
                dbConnection.Open();
                string sql =
                    @"
INSERT [MSP_UserRoamingSettings] WITH(ROWLOCK)(ID, UserInfoID, Type, Checksum, Data, LastModified, LastModifiedWindowsUser, LastModifiedRDMUser)
VALUES (newid(), @userInfoID, @type, @cacheId, @data, GETUTCDATE(), @windowsUsername, @rdmUsername)";

                List<IDbDataParameter> dbParameters = new List<IDbDataParameter>();
                dbParameters.Add(CreateParameter("@userInfoID", GetGuidValue(userInfoId)));
                dbParameters.Add(CreateParameter("@type", (int)settingType));
                dbParameters.Add(CreateParameter("@data", data));
                dbParameters.Add(CreateParameter("@cacheId", cacheId));
                dbParameters.Add(CreateParameter("@windowsUsername", SecurityManager.CurrentWindowsUserName));
                dbParameters.Add(CreateParameter("@rdmUsername", SecurityManager.CurrentLoggedUserName));

                var updateCount = this.ExecuteNonQuery(sql, dbParameters.ToArray());
            }
        }

        /// <summary>
        /// Overwrites the data and checksum of every row of this type for the user.
        /// </summary>
        private void UpdateUserRoamingSetting(UserRoamingSettingType settingType, String cacheId, String data, Guid userInfoId)
        {
            using (IDbConnection dbConnection = this.CreateDbConnection())
            {
                dbConnection.Open();
                string sql =
                    @"
UPDATE [MSP_UserRoamingSettings] WITH(ROWLOCK)
SET Checksum = @cacheId, Data = @data, LastModified = getutcdate(), LastModifiedWindowsUser = @windowsUsername, LastModifiedRDMUser = @rdmUsername
WHERE (UserInfoID = @userInfoID AND Type = @type)";

                IDbDataParameter[] parameters = new[]
                {
                    CreateParameter("@data", data),
                    CreateParameter("@cacheId", cacheId),
                    CreateParameter("@windowsUsername", SecurityManager.CurrentWindowsUserName),
                    CreateParameter("@rdmUsername", SecurityManager.CurrentLoggedUserName),
                    CreateParameter("@userInfoID", GetGuidValue(userInfoId)),
                    CreateParameter("@type", (int)settingType)
                };

                var updateCount = this.ExecuteNonQuery(sql, parameters);
            }
        }

        #endregion Private

        public const string DatabaseTag = "[[##Database##]]";

        public const string PredicatePlaceholder = "[[##Predicate##]]";

        public DataSourceSettings GetDataSourceSettings(IDbTransaction dbTransaction)
        {
            return this.GetDataSourceSettings();
        }

        /// <summary>
        /// Exposes the live list, so derived classes see every registration, including beta actions
        /// and file loads.
        /// </summary>
        protected IEnumerable<DatabaseUpgradeAction> UpgradeActions => this._upgradeActionLst;
    }
}
