using System;
using System.Collections.Generic;
using System.Data;
using System.Security;
using System.Text.RegularExpressions;
using Daldevel.RemoteDesktopManager.Business.DataSources.MySQL;
using Daldevel.Utils;
using MySql.Data.MySqlClient;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// A database data source kept in a MySQL or MariaDB schema. It runs the generic database statements in MySQL's
    /// dialect and creates its tables in an empty schema.
    /// </summary>
    [Serializable]
    public class MySQLConnectionDataSource : DatabaseConnectionDataSource
    {
        private static readonly Regex TableHint = new Regex(@"\s*WITH\s*\(\s*(NOLOCK|ROWLOCK|UPDLOCK|READPAST)\s*\)", RegexOptions.IgnoreCase);

        private static readonly Regex InsertWithoutInto = new Regex(@"\bINSERT\s+(?!INTO\b)", RegexOptions.IgnoreCase);

        private static readonly Regex DeleteWithoutFrom = new Regex(@"\bDELETE\s+(?!FROM\b|ON\b)(?=\[|\w)", RegexOptions.IgnoreCase);

        private static readonly Regex Top = new Regex(@"\bSELECT\s+TOP\s*\(?\s*(\d+)\s*\)?\s+(.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);

        private static readonly Regex Bracketed = new Regex(@"\[([^\[\]\r\n]+)\]");

        private static readonly Dictionary<string, string> NamedQueries = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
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
        /// The tables and columns the data source and its sub data sources read and write.
        /// </summary>
        private const string Schema = @"
CREATE TABLE `DatabaseInfo` (`DatabaseVersion` INT NOT NULL);
INSERT INTO `DatabaseInfo` (`DatabaseVersion`) VALUES (0);
CREATE TABLE `Connection` (`ID` CHAR(36) NOT NULL PRIMARY KEY, `Data` LONGTEXT, `SecurityGroup` CHAR(36), `Name` VARCHAR(512), `ConnectionType` INT, `ConnectionSubType` VARCHAR(256), `Group` TEXT,
    `MetaInformation` LONGTEXT, `LastModified` DATETIME(3), `CreationDate` DATETIME(3), `LastModifiedWindowsUser` VARCHAR(256), `LastModifiedRDMUser` VARCHAR(256), `RepositoryID` CHAR(36),
    `OriginalRepositoryID` CHAR(36), `ParentConnectionId` CHAR(36), `ConnectionCacheID` BIGINT, `IntelligentCacheID` BIGINT);
CREATE TABLE `RecordLog` (`ID` CHAR(36) NOT NULL PRIMARY KEY, `ConnectionID` CHAR(36), `Version` INT, `ActionID` INT, `Timestamp` DATETIME(3), `WindowsUsername` VARCHAR(256), `RDMUsername` VARCHAR(256), `DataSnapshot` LONGTEXT);
CREATE TABLE `MSP_UserRoamingSettings` (`ID` CHAR(36) NOT NULL PRIMARY KEY, `UserInfoID` CHAR(36), `Type` INT, `Checksum` VARCHAR(256), `Data` LONGTEXT, `LastModified` DATETIME(3), `LastModifiedWindowsUser` VARCHAR(256), `LastModifiedRDMUser` VARCHAR(256));
CREATE TABLE `MSP_UserInfo` (`ID` CHAR(36) NOT NULL PRIMARY KEY, `UserSettings` LONGTEXT, `AuthenticationToken` TEXT);
CREATE TABLE `Attachment` (`ID` CHAR(36) NOT NULL PRIMARY KEY, `ConnectionID` CHAR(36), `Settings` LONGTEXT, `LastModificationDateTime` DATETIME(3), `LastModifiedBy` VARCHAR(256), `Document` LONGBLOB, `Size` BIGINT,
    `Flags` INT, `GroupName` TEXT, `SecurityGroup` CHAR(36), `IsPrivate` TINYINT(1) NOT NULL DEFAULT 0, `HistoryID` INT, `PrivateType` VARCHAR(64));
CREATE TABLE `ConnectionLog` (`ID` CHAR(36) NOT NULL PRIMARY KEY, `Username` VARCHAR(256), `MachineName` VARCHAR(256), `Message` TEXT, `MessageType` INT, `ConnectionName` VARCHAR(512), `ConnectionTypeName` VARCHAR(512),
    `ConnectionID` CHAR(36), `ConnectionUserName` TEXT, `StartDateTime` DATETIME(3), `EndDateTime` DATETIME(3), `StartDateTimeUTC` DATETIME(3), `EndDateTimeUTC` DATETIME(3), `GroupName` TEXT,
    `CustomerID` VARCHAR(256), `Comment` TEXT, `LoggedUserName` VARCHAR(256), `Prompt` TEXT, `SecurityGroup` CHAR(36), `Cost` DECIMAL(19,4), `Data` LONGTEXT, `UserInfoID` VARCHAR(36),
    `SupportClose` TINYINT(1), `CloseMode` INT, `OpenMode` INT, `HostName` VARCHAR(256), `Application` VARCHAR(100), `Version` VARCHAR(100), `IsEmbedded` TINYINT(1), `Status` VARCHAR(50), `ClosePrompt` TEXT,
    `CloseDateTimeReal` DATETIME(3), `CloseUserNameReal` VARCHAR(256));
CREATE TABLE `History` (`ID` INT NOT NULL AUTO_INCREMENT PRIMARY KEY, `ConnectionID` CHAR(36), `Date` DATETIME(3), `Data` LONGTEXT, `Deleted` TINYINT(1) NOT NULL DEFAULT 0, `DateDeleted` DATETIME(3));
CREATE TRIGGER `Connection_History_Update` AFTER UPDATE ON `Connection` FOR EACH ROW
    INSERT INTO `History` (`ConnectionID`, `Date`, `Data`) SELECT OLD.`ID`, UTC_TIMESTAMP(3), OLD.`Data` FROM DUAL WHERE NOT (OLD.`Data` <=> NEW.`Data`);
CREATE TRIGGER `Connection_History_Delete` AFTER DELETE ON `Connection` FOR EACH ROW
    UPDATE `History` SET `Deleted` = 1, `DateDeleted` = UTC_TIMESTAMP(3) WHERE `ConnectionID` = OLD.`ID`;
CREATE TABLE `ConnectionSyncLog` (`Category` INT, `MessageType` INT, `UserName` VARCHAR(256), `Text` TEXT, `Log_DateTime` DATETIME(3));
CREATE TABLE `UserInfo` (`ID` CHAR(36) NOT NULL PRIMARY KEY, `Name` VARCHAR(255) NOT NULL, `Type` INT NOT NULL DEFAULT 0, `FullName` VARCHAR(512), `IsAdministrator` TINYINT(1) NOT NULL DEFAULT 0,
    `CanAdd` TINYINT(1) NOT NULL DEFAULT 0, `CanDelete` TINYINT(1) NOT NULL DEFAULT 0, `CanEdit` TINYINT(1) NOT NULL DEFAULT 0, `CustomSecurity` LONGTEXT, `IsEnabled` TINYINT(1) NOT NULL DEFAULT 1,
    `IntegratedAuthentication` TINYINT(1) NOT NULL DEFAULT 0, `Email` VARCHAR(512), `UpdatedDateTime` DATETIME(3), `UpdatedByWindowsUserName` VARCHAR(256), `UpdatedByLoggedUserName` VARCHAR(256),
    `CreatedDateTime` DATETIME(3), `CreatedByWindowsUserName` VARCHAR(256), `CreatedByLoggedUserName` VARCHAR(256), `TopParentID` CHAR(36), `ConnectionOverridesXml` LONGTEXT,
    `PrivateConnectionsXml` LONGTEXT, `PrivateConnectionCacheID` VARCHAR(36));
CREATE TABLE `UserInfoProperties` (`ID` CHAR(36) NOT NULL PRIMARY KEY, `TopParentID` CHAR(36), `GroupID` CHAR(36), `PropName` VARCHAR(255), `PropValue` LONGTEXT);
CREATE TABLE `UserInfoGroups` (`ID` CHAR(36) NOT NULL PRIMARY KEY, `TopParentID` CHAR(36), `Name` VARCHAR(255));
CREATE TABLE `UserInfo_UserGroups` (`ID` CHAR(36) NOT NULL PRIMARY KEY, `UserInfoID` CHAR(36), `UserGroupID` CHAR(36));
CREATE TABLE `GlobalPreferences` (`ID` CHAR(36) NOT NULL PRIMARY KEY, `UserAccountUserId` CHAR(36), `GroupID` CHAR(36), `Data` LONGTEXT);
CREATE TABLE `UserProfile` (`ID` CHAR(36) NOT NULL PRIMARY KEY, `UserID` CHAR(36), `Name` VARCHAR(255), `Email` VARCHAR(512), `FirstName` VARCHAR(255), `LastName` VARCHAR(255), `CompanyName` VARCHAR(255),
    `Telephone` VARCHAR(64), `Fax` VARCHAR(64), `RegionOrState` VARCHAR(255), `Address` TEXT, `Country` VARCHAR(16), `CountryName` VARCHAR(255), `GravatarEmail` VARCHAR(512), `UpdatedDateTime` DATETIME(3),
    `WorkPhone` VARCHAR(64), `MobilePhone` VARCHAR(64));
CREATE TABLE `GroupInfo` (`ID` CHAR(36) NOT NULL PRIMARY KEY, `Name` VARCHAR(255), `Description` TEXT, `ModifiedDate` DATETIME(3), `ModifiedWindowsUsername` VARCHAR(256), `ModifiedLoggedUserName` VARCHAR(256), `MetaData` LONGTEXT);
CREATE TABLE `User_GroupInfo` (`ID` CHAR(36) NOT NULL PRIMARY KEY, `UserIDInfoID` CHAR(36), `GroupInfoID` CHAR(36));
CREATE VIEW `03_User_V` AS SELECT u.`ID`, u.`Name`, u.`FullName`, u.`Email`, 0 AS `IsTemplate`, 0 AS `UserMustChangePasswordAtNextLogon`, u.`Type`, u.`Type` AS `UserType`, u.`IsAdministrator`,
    u.`IsEnabled`, u.`CanAdd`, u.`CanDelete`, u.`CanEdit`, 1 AS `HasAccessRDM`, 1 AS `HasAccessPVM`, 1 AS `HasAccessWeb`, 1 AS `HasAccessWebLogin`, 0 AS `ServerUserType`, NULL AS `UserPrincipalName`,
    u.`Email` AS `UserLoginEmail`, u.`Email` AS `LoginEmail`, NULL AS `Repositories`, 0 AS `UserLicenceType`, u.`CustomSecurity` AS `ProtectedCustomSecurityXml`, u.`IntegratedAuthentication`,
    p.`UserID`, p.`FirstName` AS `UserFirstName`, p.`LastName` AS `UserLastName`, p.`CompanyName` AS `UserCompanyName`, p.`Telephone` AS `UserPhone`, p.`Fax` AS `UserFax`,
    p.`RegionOrState` AS `UserState`, p.`Address` AS `UserAddress`, p.`Country` AS `UserCountryCode`, p.`CountryName` AS `UserCountryName`, p.`GravatarEmail`, NULL AS `Culture`,
    p.`WorkPhone` AS `UserWorkPhone`, p.`MobilePhone` AS `UserCellPhone`, NULL AS `UserJobTitle`, NULL AS `UserDepartment`
    FROM `UserInfo` u LEFT JOIN `UserProfile` p ON p.`UserID` = u.`ID`;
CREATE TABLE `ConnectionState` (`ID` CHAR(36) NOT NULL PRIMARY KEY, `ConnectionID` CHAR(36), `RepositoryID` CHAR(36), `UserID` CHAR(36), `State` INT, `Comment` TEXT,
    `ExpirationDate` DATETIME(3), `MachineName` VARCHAR(256), `CreationDate` DATETIME(3), `CreationUsername` VARCHAR(256), `CreationLoggedUserName` VARCHAR(256), `IsRemoteConnection` TINYINT(1));
CREATE TABLE `Todo` (`ID` CHAR(36) NOT NULL PRIMARY KEY, `ConnectionID` CHAR(36), `CreationDate` DATETIME(3), `DueDate` DATETIME(3), `Name` VARCHAR(512), `Priority` INT, `Data` LONGTEXT,
    `UserInfoID` CHAR(36), `ModifiedDate` DATETIME(3), `PrimaryTodoUsersID` CHAR(36));
CREATE TABLE `TodoUsers` (`TodoUsersID` CHAR(36) NOT NULL PRIMARY KEY, `TodoUsersTodoID` CHAR(36), `TodoUsersConnectionID` CHAR(36), `TodoUsersUserInfoId` CHAR(36),
    `TodoUsersComment` TEXT, `TodoUsersStatus` INT, `TodoUsersCreationDate` DATETIME(3), `TodoUsersModifiedDate` DATETIME(3), `TodoUsersActive` TINYINT(1));
CREATE TABLE `vwConnectionsHandbook` (`ID` CHAR(36) NOT NULL PRIMARY KEY, `ConnectionID` CHAR(36), `Name` VARCHAR(512), `Data` LONGTEXT, `SortPriority` INT, `Default` TINYINT(1),
    `CreationDate` DATETIME(3), `CreationUsername` VARCHAR(256), `CreationLoggedUsername` VARCHAR(256), `ModifiedDate` DATETIME(3), `ModifiedUsername` VARCHAR(256), `ModifiedLoggedUsername` VARCHAR(256));
CREATE TABLE `vwConnectionsHandbookHistory` (`ID` INT NOT NULL AUTO_INCREMENT PRIMARY KEY, `HistoryType` INT, `ConnectionHandbookPageID` CHAR(36), `ConnectionID` CHAR(36), `Name` VARCHAR(512), `Data` LONGTEXT,
    `ModifiedDate` DATETIME(3), `ModifiedUsername` VARCHAR(256), `ModifiedLoggedUsername` VARCHAR(256));
";

        public MySQLConnectionDataSource()
        {
        }

        public string Host { get; set; }

        public string Database { get; set; }

        public string User { get; set; }

        public string Password { get; set; }

        public bool IntegratedSecurity { get; set; }

        private string connectionUserName;

        /// <summary>
        /// The account the data source connects with: the one given at the prompt, else <see cref="User"/>.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public string ConnectionUserName
        {
            get { return string.IsNullOrEmpty(connectionUserName) ? User : connectionUserName; }
            set { connectionUserName = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public SecureString ConnectionPassword { get; set; }

        public override string ConnectionString
        {
            get
            {
                var builder = new MySqlConnectionStringBuilder();
                var host = Host ?? string.Empty;
                var colon = host.LastIndexOf(':');
                uint port;
                if (colon > 0 && uint.TryParse(host.Substring(colon + 1), out port))
                {
                    builder.Port = port;
                    host = host.Substring(0, colon);
                }

                builder.Server = host;
                builder.Database = Database ?? string.Empty;
                builder.UserID = ConnectionUserName ?? string.Empty;
                builder.Password = AlwaysAskForPassword && ConnectionPassword != null ? ConnectionPassword.FromSecureString() : Password ?? string.Empty;
                builder.SslMode = MySqlSslMode.Preferred;
                builder.CharacterSet = "utf8mb4";
                return builder.ToString();
            }
        }

        public override string TypeName => "MySQL";

        public override DataSourceType DataSourceType => DataSourceType.MySQL;

        public override int DatabaseVersion
        {
            get
            {
                try
                {
                    return Convert.ToInt32(ExecuteScalar<object>("SELECT `DatabaseVersion` FROM `DatabaseInfo`"));
                }
                catch (MySqlException)
                {
                    return 0;
                }
            }
            set
            {
            }
        }

        public override string UpgradeDatabaseVersionScript => "UPDATE `DatabaseInfo` SET `DatabaseVersion` = @versionNumber";

        public override string GetSchemaXml()
        {
            return MySQLHelper.GetDatabaseSchema(ConnectionString);
        }

        /// <summary>
        /// The MySQL account name of a Windows user: the user's name without its domain.
        /// </summary>
        public static string GetMySqlUserNameFromDomainName(string userName)
        {
            if (string.IsNullOrEmpty(userName))
            {
                return userName;
            }

            var slash = userName.LastIndexOf('\\');
            return slash >= 0 ? userName.Substring(slash + 1) : userName;
        }

        public override void ClearCredentials()
        {
            base.ClearCredentials();
            connectionUserName = null;
            ConnectionPassword = null;
        }

        public override IDbConnection CreateDbConnection(string connectionString)
        {
            if (string.IsNullOrEmpty(connectionString))
            {
                return null;
            }

            return new MySqlConnection(connectionString);
        }

        public IDbDataParameter CreateParameter(string name, MySqlDbType type)
        {
            return new MySqlParameter(name, type);
        }

        public IDbDataParameter CreateParameter(string name, MySqlDbType type, int size)
        {
            return new MySqlParameter(name, type, size);
        }

        public override void PrepareDbCommand(IDbCommand dbCommand)
        {
            string sql;
            if (NamedQueries.TryGetValue(dbCommand.CommandText.Trim(), out sql))
            {
                dbCommand.CommandType = CommandType.Text;
                dbCommand.CommandText = sql;
            }

            if (dbCommand.Parameters.Contains(PredicatePlaceholder))
            {
                var predicate = (IDbDataParameter)dbCommand.Parameters[PredicatePlaceholder];
                dbCommand.CommandText = dbCommand.CommandText.Replace(PredicatePlaceholder, Convert.ToString(predicate.Value));
                dbCommand.Parameters.Remove(predicate);
            }

            dbCommand.CommandText = ToMySQL(dbCommand.CommandText);
        }

        /// <summary>
        /// Creates the tables in an empty schema, then brings it to the last version.
        /// </summary>
        public override bool Upgrade(bool silent = false, Managers.LogManager.LogMessageDelegate logMessage = null)
        {
            foreach (var action in UpgradeActions)
            {
                if (action.Enabled && action.VersionNumber > DatabaseVersion)
                {
                    action.Execute(this);
                }
            }

            return !IsUpgradeRequired;
        }

        internal static string ToMySQL(string sql)
        {
            if (string.IsNullOrEmpty(sql))
            {
                return sql;
            }

            sql = TableHint.Replace(sql, string.Empty);
            sql = InsertWithoutInto.Replace(sql, "INSERT INTO ");
            sql = DeleteWithoutFrom.Replace(sql, "DELETE FROM ");
            sql = Regex.Replace(sql, @"\bdbo\.", string.Empty, RegexOptions.IgnoreCase);
            sql = Bracketed.Replace(sql, "`$1`");
            sql = Regex.Replace(sql, @"\bGETUTCDATE\(\)", "UTC_TIMESTAMP(3)", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\bGETDATE\(\)", "NOW(3)", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\bNEWID\(\)", "UUID()", RegexOptions.IgnoreCase);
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
            return new MySqlDataAdapter((MySqlCommand)dbCommand);
        }

        protected override IDbDataParameter CreateParameter()
        {
            return new MySqlParameter();
        }

        protected override void RegisterUpgradeActions()
        {
            RegisterUpgradeAction(Schema, false);
        }

        protected override LogSubDataSource CreateLogSubDataSource()
        {
            return new MySQLLogSubDataSource();
        }

        protected override AttachmentSubDataSource CreateAttachmentSubDataSource()
        {
            return new MySQLAttachmentSubDataSource();
        }

        protected override HandbookSubDataSource CreateHandbookSubDataSource()
        {
            return new DatabaseHandbookSubDataSource();
        }

        protected override SecuritySubDataSource CreateSecuritySubDataSource()
        {
            return new MySQLSecuritySubDataSource();
        }

        protected override InformationSubDataSource CreateInformationSubDataSource()
        {
            return new MySQLInformationSubDataSource();
        }

        protected override TodoSubDataSource CreateTodoSubDataSource()
        {
            return new MySQLTodoSubDataSource();
        }
    }
}
