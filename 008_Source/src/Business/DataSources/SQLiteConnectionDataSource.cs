using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;
using Daldevel.RemoteDesktopManager.Business.DataSources.SQLite;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// A database data source kept in one SQLite file. It runs the generic database statements in SQLite's dialect
    /// and creates its tables on a new file.
    /// </summary>
    [Serializable]
    public class SQLiteConnectionDataSource : DatabaseConnectionDataSource
    {
        private const string NewGuidSql = "upper(hex(randomblob(4))||'-'||hex(randomblob(2))||'-'||hex(randomblob(2))||'-'||hex(randomblob(2))||'-'||hex(randomblob(6)))";

        private static readonly Regex TableHint = new Regex(@"\s*WITH\s*\(\s*(NOLOCK|ROWLOCK|UPDLOCK|READPAST)\s*\)", RegexOptions.IgnoreCase);

        private static readonly Regex InsertWithoutInto = new Regex(@"\bINSERT\s+(?!INTO\b)", RegexOptions.IgnoreCase);

        private static readonly Regex DeleteWithoutFrom = new Regex(@"\bDELETE\s+(?!FROM\b|ON\b)(?=\[|\w)", RegexOptions.IgnoreCase);

        private static readonly Regex Top = new Regex(@"\bSELECT\s+TOP\s*\(?\s*(\d+)\s*\)?\s+(.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);

        private static readonly Dictionary<string, string> NamedQueries = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "GetAttachmentItems", "SELECT [Settings] AS [Attachment] FROM [Attachment] WHERE [ConnectionID] = ? AND [IsPrivate] = 0" },
            { "GetAttachmentDocument", "SELECT [Document] FROM [Attachment] WHERE [ID] = ?" },
            { "GetAttachementWithPrivateSubType", "SELECT [Settings] AS [Attachment] FROM [Attachment] WHERE [ConnectionID] = ? AND [IsPrivate] = 1 AND [PrivateType] = ?" },
            { "SP_AttachmentDelete", "DELETE FROM [Attachment] WHERE [ID] = @ID" },
            { "SP_AttachmentDeleteAll", "DELETE FROM [Attachment] WHERE [ConnectionID] = @connectionID" },
            { "SP_AttachmentGetAll", "SELECT [Settings], [SecurityGroup] FROM [Attachment] WHERE [ConnectionID] = @connectionID AND [IsPrivate] = 0" },
            { "SP_AttachmentGetAllPrivate", "SELECT [Settings], [SecurityGroup] FROM [Attachment] WHERE [ConnectionID] = @connectionID AND [IsPrivate] = 1 AND [PrivateType] = @privateType" },
            { "SP_AttachmentGetLastPrivate", "SELECT [Settings], [SecurityGroup] FROM [Attachment] WHERE [ConnectionID] = @connectionID AND [IsPrivate] = 1 AND [PrivateType] = @privateType ORDER BY [LastModificationDateTime] DESC LIMIT 1" },
            { "SP_AttachmentGetDocument", "SELECT [Document] FROM [Attachment] WHERE [ID] = @ID" },
            { "SP_AttachmentGetEmbedded", "SELECT [Settings], [SecurityGroup] FROM [Attachment] WHERE [ConnectionID] = @connectionID AND [IsPrivate] = 1 AND [PrivateType] = @privateType" },
            { "SP_AttachmentExists", "SELECT COUNT(*) FROM [Attachment] WHERE [ID] = @ID" },
            { "SP_AttachmentInsert", "INSERT INTO [Attachment] ([ID], [ConnectionID], [Settings], [LastModificationDateTime], [LastModifiedBy], [Document], [Size], [Flags], [GroupName], [SecurityGroup], [IsPrivate], [HistoryID], [PrivateType]) VALUES (@ID, @connectionID, @settings, @lastModificationDateTime, @lastModifiedBy, @document, @size, @flags, @groupName, @securityGroup, @isPrivate, @historyID, @privateType)" },
            { "SP_AttachmentModify", "UPDATE [Attachment] SET [ConnectionID] = @connectionID, [Settings] = @settings, [LastModificationDateTime] = @lastModificationDateTime, [LastModifiedBy] = @lastModifiedBy, [GroupName] = @groupName, [SecurityGroup] = @securityGroup, [IsPrivate] = @isPrivate, [HistoryID] = @historyID, [PrivateType] = @privateType WHERE [ID] = @ID" },
            { "SP_AttachmentUpdateDocument", "UPDATE [Attachment] SET [ConnectionID] = @connectionID, [Settings] = @settings, [LastModificationDateTime] = @lastModificationDateTime, [Size] = @size, [Flags] = @flags, [LastModifiedBy] = @lastModifiedBy, [Document] = @document, [GroupName] = @groupName, [SecurityGroup] = @securityGroup, [IsPrivate] = @isPrivate, [HistoryID] = @historyID, [PrivateType] = @privateType WHERE [ID] = @ID" },
        };

        /// <summary>
        /// The tables and columns the data source and its sub data sources read and write. Ids are text compared without case.
        /// </summary>
        private const string Schema = @"
CREATE TABLE [Common_DatabaseInformation] ([Version] INTEGER NOT NULL);
INSERT INTO [Common_DatabaseInformation] ([Version]) VALUES (0);
CREATE TABLE [Connection] ([ID] GUID COLLATE NOCASE PRIMARY KEY, [Data] TEXT, [SecurityGroup] GUID COLLATE NOCASE, [Name] TEXT, [ConnectionType] INTEGER, [ConnectionSubType] TEXT, [Group] TEXT,
    [MetaInformation] TEXT, [LastModified] DATETIME, [CreationDate] DATETIME, [LastModifiedWindowsUser] TEXT, [LastModifiedRDMUser] TEXT, [RepositoryID] GUID COLLATE NOCASE,
    [OriginalRepositoryID] GUID COLLATE NOCASE, [ParentConnectionId] GUID COLLATE NOCASE, [ConnectionCacheID] INTEGER, [IntelligentCacheID] INTEGER);
CREATE TABLE [RecordLog] ([ID] GUID COLLATE NOCASE PRIMARY KEY, [ConnectionID] GUID COLLATE NOCASE, [Version] INTEGER, [ActionID] INTEGER, [Timestamp] DATETIME, [WindowsUsername] TEXT, [RDMUsername] TEXT, [DataSnapshot] TEXT);
CREATE TABLE [MSP_UserRoamingSettings] ([ID] GUID COLLATE NOCASE PRIMARY KEY, [UserInfoID] GUID COLLATE NOCASE, [Type] INTEGER, [Checksum] TEXT, [Data] TEXT, [LastModified] DATETIME, [LastModifiedWindowsUser] TEXT, [LastModifiedRDMUser] TEXT);
CREATE TABLE [MSP_UserInfo] ([ID] GUID COLLATE NOCASE PRIMARY KEY, [UserSettings] TEXT, [AuthenticationToken] TEXT);
CREATE TABLE [Attachment] ([ID] GUID COLLATE NOCASE PRIMARY KEY, [ConnectionID] GUID COLLATE NOCASE, [Settings] TEXT, [LastModificationDateTime] DATETIME, [LastModifiedBy] TEXT, [Document] BLOB, [Size] INTEGER,
    [Flags] INTEGER, [GroupName] TEXT, [SecurityGroup] GUID COLLATE NOCASE, [IsPrivate] BOOLEAN NOT NULL DEFAULT 0, [HistoryID] INTEGER, [PrivateType] TEXT);
CREATE TABLE [ConnectionLog] ([ID] GUID COLLATE NOCASE PRIMARY KEY, [Username] TEXT, [MachineName] TEXT, [Message] TEXT, [MessageType] INTEGER, [ConnectionName] TEXT, [ConnectionTypeName] TEXT,
    [ConnectionID] GUID COLLATE NOCASE, [ConnectionUserName] TEXT, [StartDateTime] DATETIME, [EndDateTime] DATETIME, [StartDateTimeUTC] DATETIME, [EndDateTimeUTC] DATETIME, [GroupName] TEXT,
    [CustomerID] TEXT, [Comment] TEXT, [LoggedUserName] TEXT, [Prompt] TEXT, [SecurityGroup] GUID COLLATE NOCASE, [Cost] NUMERIC, [Data] TEXT, [UserInfoID] GUID COLLATE NOCASE,
    [SupportClose] BOOLEAN, [CloseMode] INTEGER, [OpenMode] INTEGER, [HostName] TEXT, [Application] TEXT, [Version] TEXT, [IsEmbedded] BOOLEAN, [Status] INTEGER, [ClosePrompt] TEXT,
    [CloseDateTimeReal] DATETIME, [CloseUserNameReal] TEXT);
CREATE TABLE [History] ([ID] INTEGER PRIMARY KEY AUTOINCREMENT, [ConnectionID] GUID COLLATE NOCASE, [DateCopy] DATETIME, [Data] TEXT, [Deleted] BOOLEAN NOT NULL DEFAULT 0, [DateDeleted] DATETIME);
CREATE TRIGGER [Connection_History_Update] AFTER UPDATE OF [Data] ON [Connection] BEGIN
    INSERT INTO [History] ([ConnectionID], [DateCopy], [Data]) VALUES (old.[ID], strftime('%Y-%m-%d %H:%M:%f','now'), old.[Data]);
END;
CREATE TRIGGER [Connection_History_Delete] AFTER DELETE ON [Connection] BEGIN
    UPDATE [History] SET [Deleted] = 1, [DateDeleted] = strftime('%Y-%m-%d %H:%M:%f','now') WHERE [ConnectionID] = old.[ID];
END;
CREATE TABLE [Deleted_History] ([ID] INTEGER PRIMARY KEY, [ConnectionID] GUID COLLATE NOCASE, [DateCopy] DATETIME, [Data] TEXT, [Deleted] BOOLEAN NOT NULL DEFAULT 0, [DateDeleted] DATETIME);
CREATE TABLE [ConnectionSyncLog] ([Category] TEXT, [MessageType] INTEGER, [UserName] TEXT, [Text] TEXT, [Log_DateTime] DATETIME);
CREATE TABLE [ConnectionState] ([ID] GUID COLLATE NOCASE PRIMARY KEY, [ConnectionID] GUID COLLATE NOCASE, [RepositoryID] GUID COLLATE NOCASE, [UserID] GUID COLLATE NOCASE, [State] INTEGER, [Comment] TEXT,
    [ExpirationDate] DATETIME, [MachineName] TEXT, [CreationDate] DATETIME, [CreationUsername] TEXT, [CreationLoggedUserName] TEXT, [IsRemoteConnection] BOOLEAN);
CREATE TABLE [Todo] ([ID] GUID COLLATE NOCASE PRIMARY KEY, [ConnectionID] GUID COLLATE NOCASE, [CreationDate] DATETIME, [DueDate] DATETIME, [Name] TEXT, [Priority] INTEGER, [Data] TEXT,
    [UserInfoID] GUID COLLATE NOCASE, [ModifiedDate] DATETIME, [PrimaryTodoUsersID] GUID COLLATE NOCASE);
CREATE TABLE [TodoUsers] ([TodoUsersID] GUID COLLATE NOCASE PRIMARY KEY, [TodoUsersTodoID] GUID COLLATE NOCASE, [TodoUsersConnectionID] GUID COLLATE NOCASE, [TodoUsersUserInfoId] GUID COLLATE NOCASE,
    [TodoUsersComment] TEXT, [TodoUsersStatus] INTEGER, [TodoUsersCreationDate] DATETIME, [TodoUsersModifiedDate] DATETIME, [TodoUsersActive] BOOLEAN);
CREATE TABLE [vwConnectionsHandbook] ([ID] GUID COLLATE NOCASE PRIMARY KEY, [ConnectionID] GUID COLLATE NOCASE, [Name] TEXT, [Data] TEXT, [SortPriority] INT, [Default] BOOLEAN,
    [CreationDate] DATETIME, [CreationUsername] TEXT, [CreationLoggedUsername] TEXT, [ModifiedDate] DATETIME, [ModifiedUsername] TEXT, [ModifiedLoggedUsername] TEXT);
CREATE TABLE [vwConnectionsHandbookHistory] ([ID] INTEGER PRIMARY KEY AUTOINCREMENT, [HistoryType] INTEGER, [ConnectionHandbookPageID] GUID COLLATE NOCASE, [ConnectionID] GUID COLLATE NOCASE, [Name] TEXT, [Data] TEXT,
    [ModifiedDate] DATETIME, [ModifiedUsername] TEXT, [ModifiedLoggedUsername] TEXT);
";

        public SQLiteConnectionDataSource()
        {
        }

        public string DatabasePath { get; set; }

        public string DatabasePathExpanded => string.IsNullOrEmpty(DatabasePath) ? DatabasePath : Environment.ExpandEnvironmentVariables(DatabasePath);

        public bool RequiresPassword { get; set; }

        public override string ConnectionString
        {
            get
            {
                var builder = new SqliteConnectionStringBuilder();
                builder.DataSource = DatabasePathExpanded;
                builder.Version = 3;
                builder.BinaryGUID = false;
                return builder.ToString();
            }
        }

        public override string TypeName => "SQLite";

        public override DataSourceType DataSourceType => DataSourceType.SQLite;

        public override int DatabaseVersion
        {
            get
            {
                try
                {
                    return Convert.ToInt32(ExecuteScalar<object>("SELECT [Version] FROM [Common_DatabaseInformation]"));
                }
                catch (SqliteException)
                {
                    return 0;
                }
            }
            set
            {
            }
        }

        public override string GetDataSourceFileName()
        {
            return DatabasePathExpanded;
        }

        public override IDbConnection CreateDbConnection(string connectionString)
        {
            if (string.IsNullOrEmpty(connectionString))
            {
                return null;
            }

            return new SqliteConnection(connectionString);
        }

        public IDbDataParameter CreateParameter(string name, SqlDbType type)
        {
            var parameter = CreateParameter();
            parameter.ParameterName = name;
            parameter.DbType = new System.Data.SqlClient.SqlParameter { SqlDbType = type }.DbType;
            return parameter;
        }

        public override void PrepareDbCommand(IDbCommand dbCommand)
        {
            string sql;
            if (NamedQueries.TryGetValue(dbCommand.CommandText.Trim(), out sql))
            {
                dbCommand.CommandType = CommandType.Text;
                dbCommand.CommandText = sql;
                return;
            }

            dbCommand.CommandText = ToSQLite(dbCommand.CommandText);
        }

        /// <summary>
        /// Creates the file and its tables where the file is missing or has none, then brings it to the last version.
        /// </summary>
        public override bool Upgrade(bool silent = false, Managers.LogManager.LogMessageDelegate logMessage = null)
        {
            var path = DatabasePathExpanded;
            if (!File.Exists(path))
            {
                SqliteConnection.CreateFile(path);
            }

            foreach (var action in UpgradeActions)
            {
                if (action.Enabled && action.VersionNumber > DatabaseVersion)
                {
                    action.Execute(this);
                }
            }

            return !IsUpgradeRequired;
        }

        internal static string ToSQLite(string sql)
        {
            if (string.IsNullOrEmpty(sql))
            {
                return sql;
            }

            sql = TableHint.Replace(sql, string.Empty);
            sql = InsertWithoutInto.Replace(sql, "INSERT INTO ");
            sql = DeleteWithoutFrom.Replace(sql, "DELETE FROM ");
            sql = Regex.Replace(sql, @"\bGETUTCDATE\(\)", "strftime('%Y-%m-%d %H:%M:%f','now')", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\bGETDATE\(\)", "strftime('%Y-%m-%d %H:%M:%f','now','localtime')", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\bNEWID\(\)", NewGuidSql, RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\bISNULL\(", "IFNULL(", RegexOptions.IgnoreCase);
            var top = Top.Match(sql);
            if (top.Success && !sql.Contains(";"))
            {
                sql = sql.Substring(0, top.Index) + "SELECT " + top.Groups[2].Value.TrimEnd() + " LIMIT " + top.Groups[1].Value;
            }

            return sql;
        }

        protected override IDbDataAdapter CreateDbDataAdapter(IDbCommand dbCommand)
        {
            return new SqliteDataAdapter((SqliteCommand)dbCommand);
        }

        protected override IDbDataParameter CreateParameter()
        {
            return new SqliteParameter();
        }

        protected override void RegisterUpgradeActions()
        {
            RegisterUpgradeAction(Schema);
        }

        protected override LogSubDataSource CreateLogSubDataSource()
        {
            return new SQLiteLogSubDataSource();
        }

        protected override AttachmentSubDataSource CreateAttachmentSubDataSource()
        {
            return new SQLiteAttachmentSubDataSource();
        }

        protected override HandbookSubDataSource CreateHandbookSubDataSource()
        {
            return new DatabaseHandbookSubDataSource();
        }

        protected override SecuritySubDataSource CreateSecuritySubDataSource()
        {
            return new SQLiteSecuritySubDataSource();
        }

        protected override TodoSubDataSource CreateTodoSubDataSource()
        {
            return new SQLiteTodoSubDataSource();
        }

        protected override InformationSubDataSource CreateInformationSubDataSource()
        {
            return new SQLiteInformationSubDataSource();
        }
    }
}
