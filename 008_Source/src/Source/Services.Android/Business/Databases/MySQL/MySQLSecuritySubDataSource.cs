/*
 * Manages users, roles and groups for a MySQL connection data source. It keeps the application
 * rows in UserInfo (Type 0 for users, Type 1 for roles and groups), UserProfile and
 * UserInfo_UserGroups, and for users it also creates, grants, revokes and drops the matching MySQL
 * server accounts. Most public write methods open their own connection and transaction and pass
 * that transaction to the protected and private helpers, which do not catch. The public method
 * then commits, or on an exception rolls back and reports. The exceptions are SafeExecuteNonQuery
 * and SafeExecuteGrantStatementWithCheck, which swallow failed privilege statements so they cannot
 * undo a save. Four fields cache the logged-in user, the session protocol, its TLS state and the
 * SUPER-privilege answer; only the user cache is cleared in this class, by ResetUserCache.
 */
namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using Daldevel.RemoteDesktopManager.Business.Entities;
    using static Daldevel.RemoteDesktopManager.Kernel;
    using Daldevel.RemoteDesktopManager.Managers;
    using Daldevel.Utils;
    using Daldevel.Utils.Android;
    using Daldevel.RemoteDesktopManager.Properties;
    using MySql.Data.MySqlClient;

    /// <summary>
    /// Many members first check that DataSource or Parent is a MySQLConnectionDataSource, and
    /// return a neutral value when it is not: false, null, -1 or the environment user name.
    /// </summary>
    public class MySQLSecuritySubDataSource : DatabaseSecuritySubDataSource
    {
        #region public members
        public const string DefaultHashPasswordType = "MD5";

        #endregion

        #region Private members
        /// <summary>
        /// Protocol text read by BindConnectionInformation. Null means not read yet, and an empty
        /// string means the read failed.
        /// </summary>
        private string dbProtocol = null;
        /// <summary>
        /// Whether the session protocol starts with TLS. It stays null until
        /// BindConnectionInformation runs.
        /// </summary>
        private bool? dbIsConnectionSecured = null;
        /// <summary>
        /// Cached answer of GetIsSystemAdmin. It stays null until a lookup succeeds or hits an
        /// unknown-database error, and is not recomputed afterwards in this class.
        /// </summary>
        private bool? sSystemUserAdmin = null;

        /// <summary>
        /// Logged-in user loaded by GetUser. It stays null when no row matched, so the query runs
        /// again on the next call; ResetUserCache clears it.
        /// </summary>
        private UserEntity cachedUser;
        #endregion
        #region constructors

        public MySQLSecuritySubDataSource()
        {
        }

        #endregion
        #region public properties
        /// <summary>
        /// Returns the environment user name when Parent is not a MySQL connection source, the
        /// current Windows user name when the connection uses integrated security, and otherwise
        /// the user name stored on the connection.
        /// </summary>
        public override string CurrentLoggedUserName
        {
            get
            {
                MySQLConnectionDataSource dataSource = this.Parent as MySQLConnectionDataSource;

                if (dataSource == null)
                {
                    return EnvironmentUtils.UserName;
                }

                string conAccount = dataSource.ConnectionUserName;
                if (dataSource.IntegratedSecurity)
                {
                    return SecurityManager.CurrentWindowsUserName;
                }

                return conAccount;
            }
        }

        public override string ConnectionProtocol
        {
            // BindConnectionInformation always returns true, so this yields whatever it cached.
            // While dbProtocol is non-null, the cached text is returned without querying again;
            // after a failed read it is the empty string.
            get { return this.dbProtocol ?? (BindConnectionInformation() ? this.dbProtocol : string.Empty); }
        }

        /// <summary>
        /// Gets a value indicating whether to change user password is allowed.
        /// </summary>
        public override bool IsChangePasswordAllowed
        {
            get
            {
                // Password changes are refused when offline, when the global SecurityManager
                // policy forbids them, when DataSource is not a MySQL source, or when the
                // connection has no user name.
                if (OfflineManager.IsOffline)
	            {
		            return false;
	            }


                if (!SecurityManager.IsChangePasswordAllowed)
                {
                    return false;
                }

                MySQLConnectionDataSource dataSource = DataSource as MySQLConnectionDataSource;

                if (dataSource == null)
                {
                    return false;
                }

                if (!string.IsNullOrEmpty(dataSource.ConnectionUserName))
                {
                    // The connection user name is lowercased before it is compared with
                    // Database.Master; any other name may change its password.
                    return dataSource.ConnectionUserName.ToLower() != Database.Master;
                }

                return false;
            }
        }

        public override bool IsConnectionSecured
        {
            get
            {
                // True only when the protocol text starts with TLS, ignoring case. For example,
                // TLSv1.2 gives true, while an empty or failed read gives false; GetValueOrDefault
                // keeps the answer false if the field is still null.
                return this.dbIsConnectionSecured ?? (this.BindConnectionInformation() == true ? this.dbIsConnectionSecured.GetValueOrDefault() : false);
            }
        }

        public override bool IsConnectionUserOverrideSupported
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Creating database logins is reported as unsupported for this source, like user accounts
        /// further down.
        /// </summary>
        public override bool IsCreateDatabaseLoginSupported
        {
            get { return false; }
        }

        public override bool IsCustomRoleSupported
        {
            get
            {
                return true;
            }
        }

        public override bool IsDatabaseAdministrator
        {
            // Uses the same test as IsSystemAdministrator: the logged-in MySQL account must hold
            // the SUPER privilege.
            get { return this.IsSystemAdministrator; }
        }

        public override bool IsPrivateVaultDatabaseSupported
        {
            get
            {
                return true;
            }
        }

        public override bool IsSQLWindowsAuthenticationSupported
        {
            get
            {
                return true;
            }
        }

        public override bool IsSupported
        {
            get
            {
                return true;
            }
        }

        public override bool IsSystemAdministrator
        {
            get
            {
                // Passes the name from CurrentLoggedUserName. GetIsSystemAdmin caches its first
                // answer, so a later change of user name is not reflected by this instance.
                return this.GetIsSystemAdmin(CurrentLoggedUserName);
            }
        }




        public override bool IsUserAccountSupported
        {
            get { return false; }
        }

        public override bool IsUserProfilePhoneNumbersSupported
        {
            get { return true; }
        }


        public override bool IsUserProfileSupported
        {
            get
            {
                return true;
            }
        }

        public override bool IsWindowsAuthenticationSupported
        {
            get
            {
                return true;
            }
        }

        protected string MasterConnectionString
        {
            get
            {
                // Copies the data source's connection string with InitialCatalog cleared, so the
                // resulting string names no default database.
                SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(DataSource.ConnectionString)
                {
                    InitialCatalog = null,
                };

                return builder.ToString();
            }
        }



        #endregion
        #region public methods

        /// <summary>
        /// Inserts a role as a Type 1 UserInfo row. The administrator flag forces CanAdd, CanDelete
        /// and CanEdit to true; for example, an administrator role with CanEdit false is stored
        /// with CanEdit true. The row is always enabled and never uses integrated authentication.
        /// It always returns true, and a failed insert throws into the caller's transaction
        /// handling.
        /// </summary>
        public bool AddRoleInfo(UserEntity role, IDbTransaction dbTransaction)
        {
            IDbDataParameter[] param = new IDbDataParameter[12];

            param[0] = DataSource.CreateParameter(Fields.UserInfo.ID, role.UserSecurity.ID);
            param[1] = DataSource.CreateParameter(Fields.UserInfo.Name, role.UserSecurity.Name);
            param[2] = DataSource.CreateParameter(Fields.UserInfo.Type, 1);
            param[3] = DataSource.CreateParameter(Fields.UserInfo.FullName, role.UserAccount.FullName);
            param[4] = DataSource.CreateParameter(Fields.UserInfo.IsAdministrator, role.UserSecurity.IsAdministrator);
            param[5] = DataSource.CreateParameter(Fields.UserInfo.CanAdd, (role.UserSecurity.CanAdd || role.UserSecurity.IsAdministrator));
            param[6] = DataSource.CreateParameter(Fields.UserInfo.CanDelete, (role.UserSecurity.CanDelete || role.UserSecurity.IsAdministrator));
            param[7] = DataSource.CreateParameter(Fields.UserInfo.CanEdit, (role.UserSecurity.CanEdit || role.UserSecurity.IsAdministrator));
            // Custom security is stored in the form returned by GetProtectCustomSecurity, not as
            // the raw string.
            param[8] = DataSource.CreateParameter(Fields.UserInfo.CustomSecurity, role.UserSecurity.GetProtectCustomSecurity());
            param[9] = DataSource.CreateParameter(Fields.UserInfo.IntegratedAuthentication, false);
            param[10] = DataSource.CreateParameter(Fields.UserInfo.IsEnabled, true);
            param[11] = DataSource.CreateParameter(Fields.UserInfo.Email, role.UserAccount.Email);

            // Values bind by name through the ?Name placeholders, so the array order need not
            // follow the column list; here IsEnabled and IntegratedAuthentication appear in
            // different orders.
            DataSource.ExecuteNonQuery("INSERT INTO dbo.UserInfo (ID, Name, Type, FullName, IsAdministrator, CanAdd, CanDelete, CanEdit, CustomSecurity, IsEnabled, IntegratedAuthentication, Email) " +
                "VALUES (?ID, ?Name, ?Type, ?FullName, ?IsAdministrator, ?CanAdd, ?CanDelete, ?CanEdit, ?CustomSecurity, ?IsEnabled, ?IntegratedAuthentication, ?Email)", dbTransaction, param);

            return true;
        }


        /// <summary>
        /// Changes the password of the MySQL account the connection logs in with. The old password
        /// must equal the stored one, which is read from the secure connection password when
        /// AlwaysAskForPassword is set. A mismatch returns false without contacting the server.
        /// </summary>
        public override bool ChangePassword(string oldPassword, string newPassword)
        {
            MySQLConnectionDataSource dataSource = this.DataSource as MySQLConnectionDataSource;
            if (dataSource == null)
            {
                return false;
            }

            string currentPassword = dataSource.Password;
            if (dataSource.AlwaysAskForPassword)
            {
                currentPassword = dataSource.ConnectionPassword.FromSecureString();
            }

            if (oldPassword != currentPassword)
            {
                return false;
            }

            using (IDbConnection conn = dataSource.CreateDbConnection())
            {
                // The open happens outside the try, so a failure to connect propagates to the
                // caller instead of returning false.
                conn.Open();
                try
                {
                    IDbTransaction transaction = conn.BeginTransaction();
                    try
                    {
                        // SET PASSWORD applies to the session's own account. Backslashes are
                        // doubled and single quotes replaced with Constants.SingleQuoteReplacement
                        // before the new password is placed between quotes.
                        dataSource.ExecuteNonQuery(string.Format("SET PASSWORD = PASSWORD('{0}')", newPassword.Replace(Constants.BackSlashCharacter, @"\\").Replace(Constants.SingleQuote, Constants.SingleQuoteReplacement)), transaction, null);
                        
                        // FLUSH PRIVILEGES goes through SafeExecuteNonQuery, so a failure there is
                        // only debug-logged and does not stop the commit.
                        this.SafeExecuteNonQuery("FLUSH PRIVILEGES", transaction);                       
                        transaction.Commit();
                    }
                    catch (Exception e)
                    {
                        // Rolls back, logs silently and rethrows; the outer catch turns the
                        // rethrown exception into a false result.
                        DatabaseConnectionDataSource.Rollback(transaction);
                        LogManager.LogSilentError(e);
                        throw;
                    }
                }
                catch
                {
                    // Any failure from BeginTransaction onward returns false and leaves the stored
                    // settings untouched, because they are only written after this block.
                    return false;
                }
            }

            // The persisted password is replaced only when it is saved rather than asked for each
            // time. The in-memory secure ConnectionPassword is always refreshed after a successful
            // change.
            if (!dataSource.AlwaysAskForPassword)
            {
                dataSource.Password = newPassword;
            }
            OptionManager.SaveOptions();
            dataSource.ConnectionPassword = newPassword.ToSecureString();
            return true;
        }

        /// <summary>
        /// Re-saves every connection of the default repository through the new security provider,
        /// then records the provider's name and configuration in the data source settings, all in
        /// one transaction. Returns false without changes when Parent is not a MySQL source, the
        /// configuration result is null or no connection object is created.
        /// </summary>
        public override bool ChangeSecurityProvider(ISecurityProvider securityProvider, SecurityProviderConfigurationResult configurationResult)
        {
            MySQLConnectionDataSource datasource = this.Parent as MySQLConnectionDataSource;

            if (datasource == null || configurationResult == null)
            {
                return false;
            }

            using (IDbConnection dbConnection = datasource.CreateDbConnection())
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
                        // Connections are read on the same transaction before the new provider is
                        // initialized, and then saved through that provider.
                        var connections = this.DataSource.GetConnections(ConnectionDefinitionManager.DefaultRepositoryID, dbTransaction);

                        securityProvider.Initialize((IConnectionDataSource)this.Parent, configurationResult);

                        bool result = datasource.SaveConnections(connections, dbTransaction, securityProvider);

                        DataSourceSettings dataSourceSettings = datasource.GetDataSourceSettings(dbTransaction);

                        // Missing settings are replaced by a new DataSourceSettings object, so the
                        // provider choice is stored even when no settings existed before.
                        if (dataSourceSettings == null)
                        {
                            dataSourceSettings = new DataSourceSettings();
                        }

                        dataSourceSettings.SecurityProviderName = securityProvider.Name;
                        dataSourceSettings.SecurityProviderSettings = configurationResult.Configuration;

                        datasource.SaveDataSourceSettings(dataSourceSettings, dbTransaction);

                        dbTransaction.Commit();

                        return true;
                    }
                    catch (Exception ex)
                    {
                        // Any failure rolls back the re-saved connections and the settings
                        // together, shows the full exception text and returns false.
                        DatabaseConnectionDataSource.Rollback(dbTransaction);
                        UIService.ShowErrorMessage(ex.ToString());
                        return false;
                    }
                }
            }
        }


        /// <summary>
        /// Builds an unsaved UserInfo row with a fresh ID. The WHERE 0 = 1 query returns no rows
        /// but still yields the table's columns, which NewRow uses for the row's shape. A sysadmin
        /// gets administrator plus add, delete and edit rights; anyone else gets none of them.
        /// </summary>
        public override UserInfoRow CreateUserInfo(string userName, bool isSysAdmin)
        {
            if (!(this.DataSource is MySQLConnectionDataSource))
            {
                return null;
            }


            UserInfoRow userInfo = new UserInfoRow(this.DataSource.GetData("SELECT * FROM UserInfo WITH (NOLOCK) Where 0 = 1").NewRow());
            userInfo.ID = Guid.NewGuid();
            userInfo.Name = userName;

            if (isSysAdmin)
            {
                userInfo.IsAdministrator = true;
                userInfo.CanAdd = true;
                userInfo.CanDelete = true;
                userInfo.CanEdit = true;
            }
            else
            {
                userInfo.IsAdministrator = false;
                userInfo.CanAdd = false;
                userInfo.CanDelete = false;
                userInfo.CanEdit = false;
            }

            return userInfo;
        }

        /// <summary>
        /// Deletes the UserInfo, UserInfoProperties and UserInfoGroups rows whose TopParentID
        /// equals the given ID, all in one transaction. On failure it rolls back, logs, shows a
        /// validation message and returns false.
        /// </summary>
        public override bool DeleteGroupInfo(Guid groupInfoId)
        {
            using (IDbConnection dbConnection = DataSource.CreateDbConnection())
            {
                dbConnection.Open();

                IDbTransaction dbTransaction = dbConnection.BeginTransaction();


                try
                {
                    string query = "DELETE FROM dbo.UserInfo WHERE TopParentID = ?TopParentID";
                    int result = DataSource.ExecuteNonQuery(query, dbTransaction, DataSource.CreateParameter("TopParentID", groupInfoId));


                    query = "DELETE FROM dbo.UserInfoProperties WHERE TopParentID = ?TopParentID";
                    result = DataSource.ExecuteNonQuery(query, dbTransaction, DataSource.CreateParameter("TopParentID", groupInfoId));

                    query = "DELETE FROM dbo.UserInfoGroups WHERE TopParentID = ?TopParentID";
                    result = DataSource.ExecuteNonQuery(query, dbTransaction, DataSource.CreateParameter("TopParentID", groupInfoId));

                    dbTransaction.Commit();
                    return true;
                }
                catch (Exception ex)
                {
                    DatabaseConnectionDataSource.Rollback(dbTransaction);
                    bool resLog = LogManager.LogError(ex);
                    UIService.ShowValidationMessage(String.Format(MsgResources.UnableToDeleteTheUserX, ex.Message));

                    return false;
                }
            }
        }

        /// <summary>
        /// Removes the role's group memberships before its UserInfo row, both keyed by
        /// role.UserAccount.ID, and commits both or neither.
        /// </summary>
        public override bool DeleteRole(RoleEntity role)
        {

            using (IDbConnection dbConnection = DataSource.CreateDbConnection())
            {
                dbConnection.Open();

                IDbTransaction dbTransaction = dbConnection.BeginTransaction();


                try
                {
                    string query = "DELETE FROM dbo.UserInfo_UserGroups WHERE UserInfoID = ?UserInfoID";

                    int result = DataSource.ExecuteNonQuery(query, dbTransaction, DataSource.CreateParameter("UserInfoID", role.UserAccount.ID));

                    query = "DELETE FROM dbo.UserInfo WHERE ID = ?ID";
                    DataSource.ExecuteNonQuery(query, dbTransaction, DataSource.CreateParameter("ID", role.UserAccount.ID));

                    dbTransaction.Commit();
                    return true;
                }
                catch (Exception ex)
                {
                    DatabaseConnectionDataSource.Rollback(dbTransaction);
                    LogManager.LogError(ex);
                    UIService.ShowValidationMessage(MsgResources.UnableToDeleteTheRoleCrLfCrLf + ex.Message);
                    return false;
                }
            }
        }

        /// <summary>
        /// Deletes a user's application rows and then its MySQL account. Integrated security comes
        /// from the serialized custom security; when that string is empty, the user is treated as
        /// not integrated.
        /// </summary>
        public override bool DeleteUser(UserEntity user)
        {
            bool integratedSecurity = false;

            if (!String.IsNullOrEmpty(user.UserSecurity.CustomSecurity))
            {
                integratedSecurity = SerializationManager.LoadObjectFromString<CustomSecurity>(user.UserSecurity.CustomSecurity).IntegratedSecurity;
            }

            using (IDbConnection dbConnection = DataSource.CreateDbConnection())
            {
                dbConnection.Open();

                IDbTransaction dbTransaction = dbConnection.BeginTransaction();


                try
                {
                    Guid userInfoId = user.UserSecurity.ID;
                    string query = "DELETE FROM dbo.UserInfo_UserGroups WHERE UserInfoID = ?UserInfoID";
                    int result = DataSource.ExecuteNonQuery(query, dbTransaction, DataSource.CreateParameter("UserInfoID", userInfoId));

                    query = "DELETE FROM dbo.UserInfo WHERE ID = ?ID";
                    DataSource.ExecuteNonQuery(query, dbTransaction, DataSource.CreateParameter("ID", userInfoId));


                    // GroupID Guid.Empty limits the delete to the user's own global preferences
                    // row, keyed by the account ID.
                    query = "DELETE FROM dbo.GlobalPreferences WHERE UserAccountUserId = ?UserAccountUserId AND GroupID = ?GroupID";
                    result = DataSource.ExecuteNonQuery(query, dbTransaction, DataSource.CreateParameter("UserAccountUserId", user.UserAccount.ID), DataSource.CreateParameter("GroupID", Guid.Empty));

                    userInfoId = user.UserSecurity.ID;
                    // Only the RecentConnections and Editor properties are removed. Rows match
                    // either by the security ID as TopParentID or by the account ID as GroupID.
                    query = "DELETE FROM dbo.UserInfoProperties WHERE (TopParentID = ?TopParentID OR GroupID = ?GroupID) AND PropName IN ('RecentConnections','Editor')";
                    result = DataSource.ExecuteNonQuery(query, dbTransaction, DataSource.CreateParameter("TopParentID", userInfoId), DataSource.CreateParameter("GroupID", user.UserAccount.ID));

                    query = "DELETE FROM dbo.UserInfo_UserGroups WHERE UserInfoID = ?UserInfoID";
                    result = DataSource.ExecuteNonQuery(query, dbTransaction, DataSource.CreateParameter("UserInfoID", userInfoId));

                    query = "DELETE FROM dbo.UserInfo WHERE ID = ?ID";
                    result = DataSource.ExecuteNonQuery(query, dbTransaction, DataSource.CreateParameter("ID", userInfoId));

                    String username = user.UserSecurity.Name;

                    // MySqlUserExists maps domain names itself, so it receives the raw name; the
                    // mapped name is needed only for the DROP USER text.
                    if (MySqlUserExists(username, integratedSecurity, dbTransaction))
                    {
                        if (integratedSecurity)
                        {
                            username = MySQLConnectionDataSource.GetMySqlUserNameFromDomainName(username);
                        }

                        //Remove old user
                        try
                        {
                            // A failed DROP USER is only logged silently; the transaction still
                            // commits the row deletes made above.
                            query = string.Format("DROP USER '{0}'", username.Replace(Constants.BackSlashCharacter, @"\\").Replace(Constants.SingleQuote, Constants.SingleQuoteReplacement));
                            result = DataSource.ExecuteNonQuery(query, dbTransaction);
                        }
                        catch (Exception ex)
                        {
                            LogManager.LogSilentError(ex);
                        }
                    }

                    dbTransaction.Commit();
                    return true;
                }
                catch (Exception ex)
                {
                    // A failure in any of the row deletes rolls all of them back; the user sees a
                    // validation message and false is returned.
                    DatabaseConnectionDataSource.Rollback(dbTransaction);
                    bool result = LogManager.LogError(ex);
                    UIService.ShowValidationMessage(MsgResources.UnableToDeleteTheUserCrLfCrLf + ex.Message);
                    return false;
                }
            }
        }

        /// <summary>
        /// Returns the cached logged-in user, loading it on the first call. Only enabled Type 0
        /// rows of the 03_User_V view match, either by plain name or by name with integrated
        /// authentication.
        /// </summary>
        public override UserEntity GetUser()
        {
            if (!(this.DataSource is MySQLConnectionDataSource))
            {
                return null;
            }

            if (this.cachedUser == null)
            {
                String user = this.CurrentLoggedUserName;
                // Both parameters carry the same name. Because the query also requires
                // ?WindowsUserName to be non-empty, a null name matches neither branch.
                String windowsUserName = user.NullToEmpty();
                IDbDataParameter[] param = {
					this.DataSource.CreateParameter("UserName", user),
					this.DataSource.CreateParameter("WindowsUserName", windowsUserName)
				};

                // Integrated-authentication rows sort first, then higher LoginEmail values; when
                // several rows match, the first one in this order is used.
                DataTable dt = this.DataSource.GetData("SELECT * FROM `03_User_V` u WHERE (u.Name = ?UserName OR (u.IntegratedAuthentication = 1 AND u.Name = ?WindowsUserName AND ?WindowsUserName != '' )) AND u.Type = 0 AND u.IsEnabled = 1  ORDER BY u.IntegratedAuthentication DESC, u.LoginEmail DESC", param);

                if (dt.Rows.Count > 0)
                {
                    DataRow row = dt.Rows[0];
                    UserAccountEntity userAccount = UserAccountEntity.ToEntity(row);
                    UserSecurityEntity userSecurity = UserSecurityEntity.ToEntity(row);
                    UserProfileEntity userProfile = UserProfileEntity.ToEntity(row);
                    UserEntity entity = new UserEntity(userAccount, userSecurity, userProfile);
                    // ApplyRightSecurity runs before caching, so the cached entity already carries
                    // its server user type and its password-change flag.
                    ApplyRightSecurity(entity);
                    this.cachedUser = entity;
                }
            }

            return this.cachedUser;

        }

        /// <summary>
        /// Returns -1 when DataSource is not a MySQL source; otherwise it counts enabled Type 0
        /// users.
        /// </summary>
        public override int GetUserCount()
        {
            MySQLConnectionDataSource dataSource = this.DataSource as MySQLConnectionDataSource;
            if (dataSource == null)
            {
                return -1;
            }

            return dataSource.ExecuteScalar("SELECT COUNT(1) FROM UserInfo WHERE Type = 0 AND IsEnabled = 1", null);
        }


        /// <summary>
        /// Sets a new password on another user's MySQL account with ALTER USER. Unlike
        /// ChangePassword, it checks no old password and updates no stored connection settings.
        /// Failures roll back, are debug-logged and return false.
        /// </summary>
        public override bool ResetPassword(UserEntity user, string newPassword)
        {
            MySQLConnectionDataSource dataSource = this.DataSource as MySQLConnectionDataSource;
            if (dataSource == null)
            {
                return false;
            }

            using (IDbConnection dbConnection = dataSource.CreateDbConnection())
            {
                dbConnection.Open();

                IDbTransaction dbTransaction = dbConnection.BeginTransaction();


                try
                {
                    // The user name and the password are escaped the same way: backslashes are
                    // doubled and single quotes replaced.
                    dataSource.ExecuteNonQuery(string.Format("ALTER USER '{0}' IDENTIFIED BY '{1}'", user.UserSecurity.Name.Replace(Constants.BackSlashCharacter, @"\\").Replace(Constants.SingleQuote, Constants.SingleQuoteReplacement), newPassword.Replace(Constants.BackSlashCharacter, @"\\").Replace(Constants.SingleQuote, Constants.SingleQuoteReplacement)), dbTransaction);
                    dbTransaction.Commit();
                    return true;
                }
                catch (Exception ex)
                {
                    DatabaseConnectionDataSource.Rollback(dbTransaction);
                    
                    LogManager.LogDebug(ex);
                    return false;
                }
            }
        }

        /// <summary>
        /// Resets the user cache.
        /// </summary>
        public override void ResetUserCache()
        {
            // The next GetUser call queries the database again.
            this.cachedUser = null;
        }

        /// <summary>
        /// Inserts or updates a group row inside one transaction and returns Inserted, Updated or
        /// Error.
        /// </summary>
        public override SaveDataRowResult SaveGroupInfo(GroupInfoRow groupInfo)
        {
            using (IDbConnection dbConnection = this.DataSource.CreateDbConnection())
            {
                dbConnection.Open();

                IDbTransaction dbTransaction = dbConnection.BeginTransaction();


                try
                {
                    var name = groupInfo.Name;
                    // When the row keeps an original version, the lookup uses the original name,
                    // so a renamed group is found under its old name and updated rather than
                    // inserted again.
                    if (groupInfo.HasVersion(DataRowVersion.Original))
                    {
                        name = groupInfo.OriginalName;
                    }

                    bool updateMode = this.GroupInfoExists(name, dbTransaction);

                    if (updateMode)
                    {
                        // A row still in the Added state whose name already exists counts as a
                        // duplicate: the transaction is rolled back and Error is returned before
                        // anything is written.
                        if (groupInfo.DataRow.RowState == DataRowState.Added)
                        {
                            DatabaseConnectionDataSource.Rollback(dbTransaction);
                            UIService.ShowErrorMessage(MsgResources.TheGroupAlreadyExists);
                            return SaveDataRowResult.Error;
                        }

                        this.UpdateGroupInfo(groupInfo, dbTransaction);
                    }
                    else
                    {
                        this.AddGroupInfo(groupInfo, dbTransaction);
                    }

                    dbTransaction.Commit();

                    return updateMode ? SaveDataRowResult.Updated : SaveDataRowResult.Inserted;
                }
                catch (Exception ex)
                {
                    DatabaseConnectionDataSource.Rollback(dbTransaction);
                    bool result = LogManager.LogError(ex);
                    UIService.ShowValidationMessage(MsgResources.UnableToSaveTheGroupCrLfCrLf + ex.Message);
                    return SaveDataRowResult.Error;
                }
            }
        }

        /// <summary>
        /// Inserts or updates a role by ID and then replaces its group memberships, all in one
        /// transaction; exceptions go to ProcessUnableToSaveUserInfo.
        /// </summary>
        public override SaveDataRowResult SaveRole(RoleEntity role, Guid[] userGroupInfos)
        {

            using (IDbConnection dbConnection = this.DataSource.CreateDbConnection())
            {
                dbConnection.Open();

                IDbTransaction dbTransaction = dbConnection.BeginTransaction();


                try
                {
                    // Existence is checked by security ID, not by name, so a renamed role updates
                    // its existing row.
                    bool updateMode = this.UserInfoExists(role.UserSecurity.ID.ToString(), dbTransaction);

                    if (updateMode)
                    {
                        this.UpdateRoleInfo(role, dbTransaction);
                    }
                    else
                    {
                        bool result = this.AddRoleInfo(role, dbTransaction);
                    }

                    this.SaveRoleInfoGroups(role, userGroupInfos, dbTransaction);

                    dbTransaction.Commit();

                    return updateMode ? SaveDataRowResult.Updated : SaveDataRowResult.Inserted;
                }
                catch (Exception ex)
                {
                    return ProcessUnableToSaveUserInfo(dbTransaction, ex);
                }
            }



        }

        /// <summary>
        /// Replaces the role's memberships: every UserInfo_UserGroups row for it is deleted, then
        /// AddUserGroupInfos adds the given IDs. It always returns true, and failures throw into
        /// the caller's transaction.
        /// </summary>
        public bool SaveRoleInfoGroups(UserEntity role, Guid[] userGroupInfos, IDbTransaction dbTransaction)
        {
            Guid userInfoId = role.UserSecurity.ID;

            IDbDataParameter[] param = new IDbDataParameter[1] { DataSource.CreateParameter(Fields.UserInfo.ID, userInfoId) };
            int result = DataSource.ExecuteNonQuery("DELETE FROM UserInfo_UserGroups WHERE UserInfoID = ?ID", dbTransaction, param);

            this.AddUserGroupInfos(userInfoId, userGroupInfos, dbTransaction);

            return true;
        }

        /// <summary>
        /// Saves a user's application rows and MySQL account in one transaction. It returns Error
        /// when customData is null, Inserted when the MySQL account had to be created, and Updated
        /// when that account already existed.
        /// </summary>
        public override SaveDataRowResult SaveUser(UserEntity user, bool editMode, string password, SaveUserInfoCustomData customData, Guid[] userGroupInfos)
        {
            if (customData == null)
            {
                return SaveDataRowResult.Error;
            }

            bool integratedSecurity = false;

            if (!string.IsNullOrEmpty(user.UserSecurity.CustomSecurity))
            {
                integratedSecurity = SerializationManager.LoadObjectFromString<CustomSecurity>(user.UserSecurity.CustomSecurity).IntegratedSecurity;
            }

            // A login email used by another user stops the save before any connection opens. A
            // message is shown and Updated is returned, with nothing written.
            if (this.IsLoginEmailSupported)
            {
                if (this.IsLoginEmailAlreadyInUsed(user.UserSecurity.ID.ToString(), user.UserSecurity.LoginEmail))
                {
                    UIService.ShowMessage(MsgResources.UnableToSaveUserDuplicateLoginEmail);
                    return SaveDataRowResult.Updated;
                }
            }

            using (IDbConnection dbConnection = DataSource.CreateDbConnection())
            {
                dbConnection.Open();

                IDbTransaction dbTransaction = dbConnection.BeginTransaction();


                try
                {

                    String username = user.UserSecurity.Name;
                    // The MySQL account check comes first because it decides both whether CREATE
                    // USER runs and which result is returned.
                    bool existUsername = this.MySqlUserExists(username, integratedSecurity, dbTransaction);


                    if (!existUsername)
                    {
                        // Only a newly created account receives the given password; for an
                        // existing account the password argument is not applied.
                        this.CreateMySqlUser(username, password, integratedSecurity, dbTransaction);
                    }

                    this.UpsertUserSecurity(user, dbTransaction);
                    this.UpsertUserProfile(user, dbTransaction);

                    // ApplyRole runs after the rows are written and uses the entity's
                    // administrator flag to grant or revoke server privileges.
                    this.ApplyRole(user, integratedSecurity, dbTransaction);

                    bool result = this.SaveUserInfoGroups(user, userGroupInfos, dbTransaction);


                    dbTransaction.Commit();


                    // Shown after commit when a password was given but the account already
                    // existed, so the account kept its old password.
                    if (!string.IsNullOrEmpty(password) && existUsername)
                    {
                        UIService.ShowMessage(MsgResources.ThePasswordCantBeSetLoginAlreadyExistsButCreated);
                    }

                    return existUsername ? SaveDataRowResult.Updated : SaveDataRowResult.Inserted;
                }
                catch (Exception ex)
                {
                    return ProcessUnableToSaveUserInfo(dbTransaction, ex);
                }
            }
        }

        /// <summary>
        /// Uses the same replace-all logic as SaveRoleInfoGroups, keyed by the user's security ID.
        /// </summary>
        public bool SaveUserInfoGroups(UserEntity user, Guid[] userGroupInfos, IDbTransaction dbTransaction)
        {
            IDbDataParameter[] param = new IDbDataParameter[1] { DataSource.CreateParameter(Fields.UserInfo.ID, user.UserSecurity.ID) };
            int result = DataSource.ExecuteNonQuery("DELETE FROM UserInfo_UserGroups WHERE UserInfoID = ?ID", dbTransaction, param);

            this.AddUserGroupInfos(user.UserSecurity.ID, userGroupInfos, dbTransaction);

            return true;
        }



        /// <summary>
        /// Changes only the in-memory cached user, and does nothing when no user has been loaded.
        /// </summary>
        public override void SetCachedUserOverrides(string value)
        {
            if (cachedUser == null)
            {
                return;
            }

            this.cachedUser.UserAccount.ConnectionOverrides = value;
        }

        public override bool ValidateUserName(string userName, bool integratedSecurity, bool isNew)
        {
            if (string.IsNullOrEmpty(userName))
            {
                return false;
            }

            if (!integratedSecurity && userName.Contains(Constants.BackSlashCharacter) && isNew)
            {
                UIService.ShowErrorMessage(MsgResources.TheUserNameIsInvalidUseTheWindowsAuthentication);
                return false;
            }

            return true;
        }
        #endregion
        #region protected methods
        #region Users

        /// <summary>
        /// Loads rows through the base implementation, then applies ApplyRightSecurity to each, so
        /// every listed user carries the database server type and the password-change flag.
        /// </summary>
        protected override T[] GetUsers<T>(int userType, Guid? userId = null)
        {
            T[] userInfoRows = base.GetUsers<T>(userType, userId);

            var ignored = userInfoRows.ForEach(cdc => ApplyRightSecurity(cdc));

            return userInfoRows;
        }



        /// <summary>
        /// Both queries bind ?UserType; the ID filter is added only when userId is given.
        /// </summary>
        protected override String GetUsersSQL(Guid? userId = null)
        {
            if (userId != null)
            {
                return "SELECT * FROM `03_User_V` u WHERE u.ID = ?UserID AND u.Type = ?UserType";
            }

            return "SELECT * FROM `03_User_V` u WHERE u.Type = ?UserType";
        }

        #endregion

        /// <summary>
        /// Returns true if a group exists in the data source
        /// </summary>
        /// <param name="groupName">The group to search for</param>
        /// <param name="dbTransaction">The transaction to use</param>
        /// <returns>The result of the query</returns>
        protected override bool GroupInfoExists(String groupName, IDbTransaction dbTransaction)
        {
            IDbDataParameter[] param = new IDbDataParameter[1] { DataSource.CreateParameter(Fields.UserInfo.Name, groupName) };
            // Only Type 1 rows count, so a user with the same name does not make the group exist.
            return Convert.ToBoolean(DataSource.ExecuteScalar("SELECT 1 FROM UserInfo WHERE Name = ?Name AND Type = 1 LIMIT 1", dbTransaction, param));
        }

        /// <summary>
        /// Writes nothing for this source; the account's email is stored by the UserInfo and
        /// UserProfile inserts instead.
        /// </summary>
        protected override void InsertUserAccount(UserEntity user, IDbTransaction dbTransaction)
        {
        }

        /// <summary>
        /// Inserts the profile row. The Name column takes the security name through the Username
        /// parameter, and UpdatedDateTime is stamped in UTC.
        /// </summary>
        protected override void InsertUserProfile(UserEntity user, IDbTransaction dbTransaction)
        {
            IDbDataParameter[] param = new IDbDataParameter[17] {
				DataSource.CreateParameter(Fields.UserProfile.ID,user.UserProfile.ID),
				DataSource.CreateParameter(Fields.UserProfile.UserID,user.UserProfile.UserID),
				DataSource.CreateParameter(Fields.UserAccount.Username,user.UserSecurity.Name),
				DataSource.CreateParameter(Fields.UserAccount.Email,user.UserAccount.Email),
				DataSource.CreateParameter(Fields.UserProfile.FirstName,user.UserProfile.FirstName),
				DataSource.CreateParameter(Fields.UserProfile.LastName,user.UserProfile.LastName),
                DataSource.CreateParameter(Fields.UserProfile.CompanyName,user.UserProfile.CompanyName),
				DataSource.CreateParameter(Fields.UserProfile.Telephone,user.UserProfile.Phone),
				DataSource.CreateParameter(Fields.UserProfile.Fax,user.UserProfile.Fax),
				DataSource.CreateParameter(Fields.UserProfile.RegionOrState,user.UserProfile.State),
				DataSource.CreateParameter(Fields.UserProfile.Address,user.UserProfile.Address),
				DataSource.CreateParameter(Fields.UserProfile.Country,user.UserProfile.CountryCode),
                DataSource.CreateParameter("CountryName",user.UserProfile.CountryName),
                DataSource.CreateParameter(Fields.UserProfile.GravatarEmail,user.UserProfile.GravatarEmail),
				DataSource.CreateParameter(Fields.UserProfile.UpdatedDateTime,DateTime.Now.ToUniversalTime()),
                DataSource.CreateParameter("WorkPhone",user.UserProfile.Workphone),
                DataSource.CreateParameter("MobilePhone",user.UserProfile.CellPhone)
			};

            int result = DataSource.ExecuteNonQuery("INSERT INTO UserProfile(ID,UserID,Name,Email,FirstName,LastName,CompanyName,Telephone,Fax,RegionOrState,Address,Country,CountryName,GravatarEmail,UpdatedDateTime,WorkPhone,MobilePhone) VALUES (?ID,?UserID,?Username,?Email,?FirstName,?LastName,?CompanyName,?Telephone,?Fax,?RegionOrState,?Address,?Country,?CountryName,?GravatarEmail,?UpdatedDateTime,?WorkPhone,?MobilePhone)", dbTransaction, param);
        }

        /// <summary>
        /// Inserts the UserInfo row with both the created and the updated audit columns, each
        /// stamped with the current UTC time and the current Windows and logged-in user names.
        /// </summary>
        protected override void InsertUserSecurity(UserEntity user, IDbTransaction dbTransaction)
        {
            IDbDataParameter[] param = new IDbDataParameter[17] {
				DataSource.CreateParameter(Fields.UserInfo.ID,user.UserSecurity.ID),
				DataSource.CreateParameter(Fields.UserInfo.Name,user.UserSecurity.Name),
                DataSource.CreateParameter(Fields.UserInfo.Email,user.UserAccount.Email),
				DataSource.CreateParameter(Fields.UserInfo.FullName,DatabaseSecuritySubDataSource.GetFullName(user)),
				DataSource.CreateParameter(Fields.UserInfo.Type,user.UserSecurity.UserType),
				DataSource.CreateParameter(Fields.UserInfo.IsAdministrator,user.UserSecurity.IsAdministrator),
				DataSource.CreateParameter(Fields.UserInfo.IsEnabled,user.UserSecurity.IsEnabled),
				DataSource.CreateParameter(Fields.UserInfo.CanAdd,user.UserSecurity.CanAdd),
				DataSource.CreateParameter(Fields.UserInfo.CanDelete,user.UserSecurity.CanDelete),
				DataSource.CreateParameter(Fields.UserInfo.CanEdit,user.UserSecurity.CanEdit),
                DataSource.CreateParameter(Fields.UserInfo.CustomSecurity, user.UserSecurity.CustomSecurity),
                DataSource.CreateParameter(Fields.UserInfo.UpdatedDateTime, DateTime.Now.ToUniversalTime()),
                DataSource.CreateParameter(Fields.UserInfo.WindowsUserName, ToDBString(SecurityManager.CurrentWindowsUserName, 0)),
                DataSource.CreateParameter(Fields.UserInfo.LoggedUserName, ToDBString(SecurityManager.CurrentLoggedUserName, 0)),
                DataSource.CreateParameter(Fields.UserInfo.CreatedDateTime, DateTime.Now.ToUniversalTime()),
                DataSource.CreateParameter(Fields.UserInfo.CreatedByWindowsUserName, ToDBString(SecurityManager.CurrentWindowsUserName, 0)),
                DataSource.CreateParameter(Fields.UserInfo.CreatedByLoggedUserName, ToDBString(SecurityManager.CurrentLoggedUserName, 0))
			};

            // The WindowsUserName and LoggedUserName parameters fill the UpdatedBy columns, while
            // the CreatedBy parameters carry the same values under their own names.
            int result = DataSource.ExecuteNonQuery("INSERT INTO UserInfo(ID,Name,Email,FullName,Type,IsAdministrator,IsEnabled,CanAdd,CanDelete,CanEdit,CustomSecurity,UpdatedDateTime,UpdatedByWindowsUserName,UpdatedByLoggedUserName,CreatedDateTime,CreatedByWindowsUserName,CreatedByLoggedUserName) VALUES (?ID,?Name,?Email,?FullName,?Type,?IsAdministrator,?IsEnabled,?CanAdd,?CanDelete,?CanEdit,?CustomSecurity,?UpdatedDateTime,?WindowsUserName,?LoggedUserName,?CreatedDateTime,?CreatedByWindowsUserName,?CreatedByLoggedUserName)", dbTransaction, param);
        }


        /// <summary>
        /// Updates profile fields by profile ID; UserID, Name and UpdatedDateTime keep their
        /// inserted values.
        /// </summary>
        protected override void UpdateUserProfile(UserEntity user, IDbTransaction dbTransaction)
        {
            IDbDataParameter[] param = new IDbDataParameter[14] {
                DataSource.CreateParameter(Fields.UserAccount.Email,user.UserAccount.Email),
				DataSource.CreateParameter(Fields.UserProfile.FirstName,user.UserProfile.FirstName),
				DataSource.CreateParameter(Fields.UserProfile.LastName,user.UserProfile.LastName),
				DataSource.CreateParameter(Fields.UserProfile.CompanyName,user.UserProfile.CompanyName),
				DataSource.CreateParameter(Fields.UserProfile.Telephone,user.UserProfile.Phone),
				DataSource.CreateParameter(Fields.UserProfile.Fax,user.UserProfile.Fax),
				DataSource.CreateParameter(Fields.UserProfile.RegionOrState,user.UserProfile.State),
				DataSource.CreateParameter(Fields.UserProfile.Address,user.UserProfile.Address),
				DataSource.CreateParameter(Fields.UserProfile.Country,user.UserProfile.CountryCode),
                DataSource.CreateParameter("CountryName",user.UserProfile.CountryName),
                DataSource.CreateParameter(Fields.UserProfile.GravatarEmail,user.UserProfile.GravatarEmail),
                DataSource.CreateParameter("WorkPhone",user.UserProfile.Workphone),
                DataSource.CreateParameter("MobilePhone",user.UserProfile.CellPhone),
				DataSource.CreateParameter(Fields.UserProfile.ID,user.UserProfile.ID)
			};

            int result = DataSource.ExecuteNonQuery("UPDATE UserProfile SET Email=?Email,FirstName=?FirstName,LastName=?LastName,CompanyName=?CompanyName,Telephone=?Telephone,Fax=?Fax,RegionOrState=?RegionOrState,Address=?Address,Country=?Country,CountryName=?CountryName,GravatarEmail=?GravatarEmail,WorkPhone=?WorkPhone,MobilePhone=?MobilePhone WHERE ID=?ID", dbTransaction, param);
        }

        /// <summary>
        /// Updates rights, flags, full name, email and custom security by security ID. Name and
        /// Type are not changed here, unlike UpdateRoleInfo, which also writes Name.
        /// </summary>
        protected override void UpdateUserSecurity(UserEntity user, IDbTransaction dbTransaction)
        {
            IDbDataParameter[] param = new IDbDataParameter[9] {
				DataSource.CreateParameter(Fields.UserInfo.FullName,DatabaseSecuritySubDataSource.GetFullName(user)),
				DataSource.CreateParameter(Fields.UserInfo.IsAdministrator,user.UserSecurity.IsAdministrator),
				DataSource.CreateParameter(Fields.UserInfo.CanAdd,user.UserSecurity.CanAdd),
				DataSource.CreateParameter(Fields.UserInfo.CanDelete,user.UserSecurity.CanDelete),
				DataSource.CreateParameter(Fields.UserInfo.CanEdit,user.UserSecurity.CanEdit),
				DataSource.CreateParameter(Fields.UserInfo.IsEnabled,user.UserSecurity.IsEnabled),
                DataSource.CreateParameter(Fields.UserInfo.CustomSecurity, user.UserSecurity.GetProtectCustomSecurity()),
                DataSource.CreateParameter(Fields.UserAccount.Email, user.UserAccount.Email),
				DataSource.CreateParameter(Fields.UserInfo.ID,user.UserSecurity.ID)
			};

            DataSource.ExecuteNonQuery("UPDATE UserInfo SET FullName=?FullName,IsAdministrator=?IsAdministrator,CanAdd=?CanAdd,CanDelete=?CanDelete,CanEdit=?CanEdit,IsEnabled=?IsEnabled,CustomSecurity=?CustomSecurity,Email=?Email WHERE ID=?ID", dbTransaction, param);
        }

        protected override bool UserProfileExists(UserEntity user, IDbTransaction dbTransaction)
        {
            IDbDataParameter[] param = new IDbDataParameter[1] { DataSource.CreateParameter(Fields.UserProfile.ID, user.UserProfile.ID) };
            // True when at least one UserProfile row has this ID.
            return (DataSource.ExecuteScalar("SELECT 1 FROM UserProfile WHERE ID = ?ID LIMIT 1", dbTransaction, param)) > 0;
        }

        protected override bool UserSecurityExists(UserEntity user, IDbTransaction dbTransaction)
        {
            IDbDataParameter[] param = new IDbDataParameter[1] { DataSource.CreateParameter(Fields.UserInfo.Name, user.UserSecurity.Name) };
            // Looks up UserInfo by Name rather than ID and with no Type filter, so a role or group
            // with the same name also counts as existing.
            return (int)(DataSource.ExecuteScalar("SELECT 1 FROM UserInfo WHERE Name = ?Name LIMIT 1", dbTransaction, param)) > 0;
        }
        #endregion
        /// <summary>
        /// Marks the entity as a database-server user whose type is not assumed, and allows
        /// password changes only for accounts without integrated security.
        /// </summary>
        private static void ApplyRightSecurity(UserEntity cacheUser)
        {
            cacheUser.UserSecurity.ServerUserType = ServerUserType.Database;
            cacheUser.UserSecurity.IsServerUserTypeAssumed = false;
            cacheUser.UserAccount.IsChangePasswordAllowed = !cacheUser.UserSecurity.GetCustomSecurityObject().IntegratedSecurity;
        }

        /// <summary>
        /// Creates the MySQL server account. With integrated security, the account uses the mapped
        /// name and the unix_socket plugin, with the original name after AS; otherwise it is given
        /// the password. A null password throws here in the non-integrated case, which ends up in
        /// SaveUser's catch.
        /// </summary>
        private void CreateMySqlUser(String userName, String password, bool integratedSecurity, IDbTransaction dbTransaction)
        {
            //Create new user
            String query;
            if (integratedSecurity)
            {
                String mySqlUserName = MySQLConnectionDataSource.GetMySqlUserNameFromDomainName(userName);
                query = String.Format("CREATE USER '{0}' IDENTIFIED WITH unix_socket AS '{1}'", mySqlUserName.Replace(Constants.BackSlashCharacter, @"\\").Replace(Constants.SingleQuote, Constants.SingleQuoteReplacement), userName.Replace(Constants.BackSlashCharacter, @"\\").Replace(Constants.SingleQuote, Constants.SingleQuoteReplacement));
            }
            else
            {
                query = String.Format("CREATE USER '{0}' IDENTIFIED BY '{1}'", userName.Replace(Constants.BackSlashCharacter, @"\\").Replace(Constants.SingleQuote, Constants.SingleQuoteReplacement), password.Replace(Constants.BackSlashCharacter, @"\\").Replace(Constants.SingleQuote, Constants.SingleQuoteReplacement));
            }
            var result = DataSource.ExecuteNonQuery(query, dbTransaction);
        }

        /// <summary>
        /// Runs a scalar query and converts its result with Convert.ToBoolean. It catches nothing,
        /// so errors reach the caller and its transaction handling.
        /// </summary>
        private bool SafeExecuteYesNoQuery(IDbTransaction dbTransaction, IDbDataParameter[] param, string query)
        {
            return Convert.ToBoolean(DataSource.ExecuteScalar(query, dbTransaction, param));
        }

        /// <summary>
        /// Runs a statement and only debug-logs a failure, so the caller continues and can still
        /// commit.
        /// </summary>
        private void SafeExecuteNonQuery(string query, IDbTransaction transaction)
        {
            try
            {
                int some = this.DataSource.ExecuteNonQuery(query, transaction);
            }
            catch (Exception ex)
            {
                LogManager.LogDebug(ex);
            }
        }

        /// <summary>
        /// Runs grantSql when grant is true and revokeSql otherwise. An error saying no such grant
        /// exists, as when revoking a privilege never given, is ignored without logging; other
        /// errors are debug-logged, and none propagate.
        /// </summary>
        private void SafeExecuteGrantStatementWithCheck(bool grant, string grantSql, string revokeSql, IDbTransaction transaction)
        {
            try
            {
                int some = this.DataSource.ExecuteNonQuery(grant ? grantSql : revokeSql, transaction);
            }
            catch (Exception ex)
            {
                if (!ex.Message.Contains("There is no such grant defined for user"))
                {
                    LogManager.LogDebug(ex);
                }
            }
        }

        /// <summary>
        /// Returns whether the given name has a MySQL grantee holding the SUPER privilege. It
        /// computes the answer once per instance, so later calls return the cached value whatever
        /// name they pass.
        /// </summary>
        private bool GetIsSystemAdmin(string userInfo)
        {
            if (this.sSystemUserAdmin == null)
            {
                try
                {
                    using (IDbConnection dbConnection = DataSource.CreateDbConnection())
                    {
                        dbConnection.Open();
                        IDbDataParameter[] param = new IDbDataParameter[1] { DataSource.CreateParameter("UserName", userInfo) };
                        // Takes the grantee text before the '@' and strips its quotes before
                        // comparing; for example, a grantee of 'admin'@'%' becomes admin.
                        int res = DataSource.ExecuteScalar("SELECT 1 FROM INFORMATION_SCHEMA.USER_PRIVILEGES u WHERE REPLACE(LEFT(u.grantee, INSTR(u.grantee, '@') - 1), '\\'', '') = ?UserName AND u.PRIVILEGE_TYPE = 'SUPER' LIMIT 1", dbConnection, param);
                        this.sSystemUserAdmin = new Nullable<bool>(res > 0);
                    }
                }
                catch (Exception ex)
                {
                    // An unknown-database error caches false. Any other error is rethrown and
                    // leaves the cache null, so the next call tries again.
                    if (!ex.Message.Contains("Unknown database"))
                    {
                        throw;
                    }

                    this.sSystemUserAdmin = new Nullable<bool>(false);
                }
            }

            return this.sSystemUserAdmin.GetValueOrDefault();
        }

        /// <summary>
        /// Reads the session's protocol from performance_schema on a new connection and caches both
        /// the text and whether it starts with TLS. Any failure caches an empty protocol and false;
        /// the method returns true in every case.
        /// </summary>
        private bool BindConnectionInformation()
        {
            try
            {
                using (IDbConnection dbConnection = DataSource.CreateDbConnection())
                {
                    dbConnection.Open();

                    this.dbProtocol = DataSource.ExecuteScalar<string>("SELECT PROTOCOL_VERSION FROM performance_schema.session_status WHERE VARIABLE_NAME = 'Mysqlx_ssl_active'", dbConnection, null);
                    this.dbIsConnectionSecured = new Nullable<bool>(!string.IsNullOrEmpty(this.dbProtocol) && this.dbProtocol.StartsWith("TLS", StringComparison.InvariantCultureIgnoreCase));
                }
            }
            catch
            {
                this.dbProtocol = string.Empty;
                this.dbIsConnectionSecured = new Nullable<bool>(false);
            }

            return true;
        }

        /// <summary>
        /// Checks for a UserInfo row of any Type whose ID equals the given text.
        /// </summary>
        private bool UserInfoExists(String userInfoId, IDbTransaction dbTransaction)
        {
            IDbDataParameter[] param = new IDbDataParameter[1] { DataSource.CreateParameter(Fields.UserInfo.ID, userInfoId) };
            return SafeExecuteYesNoQuery(dbTransaction, param, "SELECT 1 FROM UserInfo WHERE ID = ?ID LIMIT 1");
        }

        /// <summary>
        /// Sets the MySQL account's server privileges to match the user's administrator flag, and
        /// does nothing when the account does not exist. Every grant and revoke goes through a
        /// helper that swallows errors, so none of them can abort the save.
        /// </summary>
        private void ApplyRole(UserEntity user, bool integratedSecurity, IDbTransaction dbTransaction)
        {
            string usernname = user.UserSecurity.Name;

            if (!MySqlUserExists(usernname, integratedSecurity, dbTransaction))
            {
                return;
            }

            string database = ((MySQLConnectionDataSource)this.DataSource).Database;

            if (integratedSecurity)
            {
                usernname = MySQLConnectionDataSource.GetMySqlUserNameFromDomainName(usernname);
            }

            // Escaping happens once here, after the domain name is mapped. The database name has
            // back quotes replaced because it sits between back quotes in the statements below.
            usernname = usernname.Replace(Constants.BackSlashCharacter, @"\\").Replace(Constants.SingleQuote, Constants.SingleQuoteReplacement);
            database = database.Replace(Constants.BackQuote, Constants.BackQuoteReplacement);

            // Administrators get CREATE USER and RELOAD with grant option on all databases for
            // both localhost and any host, plus the admin privileges on this database for any
            // host. Non-administrators have those same grants revoked.
            bool grantAllPrivileges = user.UserSecurity.IsAdministrator;

            // Set Admin
            SafeExecuteGrantStatementWithCheck(grantAllPrivileges, string.Format("GRANT CREATE USER, RELOAD ON *.* TO '{0}'@'localhost' WITH GRANT OPTION", usernname), string.Format("REVOKE CREATE USER, RELOAD, GRANT OPTION ON *.* FROM '{0}'@'localhost'", usernname), dbTransaction);
            SafeExecuteGrantStatementWithCheck(grantAllPrivileges, string.Format("GRANT {0} ON `{1}`.* TO '{2}'@'%'", Database.AdminPrivileges, database, usernname), string.Format("REVOKE {0} ON `{1}`.* FROM '{2}'@'%'", Database.AdminPrivileges, database, usernname), dbTransaction);
            SafeExecuteGrantStatementWithCheck(grantAllPrivileges, string.Format("GRANT CREATE USER, RELOAD ON *.* TO '{0}'@'%' WITH GRANT OPTION", usernname), string.Format("REVOKE CREATE USER, RELOAD, GRANT OPTION ON *.* FROM '{0}'@'%'", usernname), dbTransaction);


            // Only non-administrators receive the regular privileges on this database, for both
            // localhost and any host; failures are debug-logged.
            if (!grantAllPrivileges)
            {
                this.SafeExecuteNonQuery(String.Format("GRANT {0} ON `{1}`.* TO '{2}'@'localhost'", Database.UserPrivileges, database, usernname), dbTransaction);
                this.SafeExecuteNonQuery(String.Format("GRANT {0} ON `{1}`.* TO '{2}'@'%'", Database.UserPrivileges, database, usernname), dbTransaction);
            }

            // Reloads the grant tables after the changes; a failure is only debug-logged.
            this.SafeExecuteNonQuery("FLUSH PRIVILEGES", dbTransaction);
        }

        /// <summary>
        /// Updates a role row by security ID, including its name. The administrator flag again
        /// forces add, delete and edit rights, and the row is re-enabled.
        /// </summary>
        private void UpdateRoleInfo(UserEntity role, IDbTransaction dbTransaction)
        {
            IDbDataParameter[] param = new IDbDataParameter[10];

            param[0] = DataSource.CreateParameter(Fields.UserInfo.Name, role.UserSecurity.Name);
            param[1] = DataSource.CreateParameter(Fields.UserInfo.FullName, role.UserAccount.FullName);
            param[2] = DataSource.CreateParameter(Fields.UserInfo.IsAdministrator, role.UserSecurity.IsAdministrator);
            param[3] = DataSource.CreateParameter(Fields.UserInfo.CanAdd, (role.UserSecurity.CanAdd || role.UserSecurity.IsAdministrator));
            param[4] = DataSource.CreateParameter(Fields.UserInfo.CanDelete, (role.UserSecurity.CanDelete || role.UserSecurity.IsAdministrator));
            param[5] = DataSource.CreateParameter(Fields.UserInfo.CanEdit, (role.UserSecurity.CanEdit || role.UserSecurity.IsAdministrator));
            param[6] = DataSource.CreateParameter(Fields.UserInfo.CustomSecurity, role.UserSecurity.GetProtectCustomSecurity());
            param[7] = DataSource.CreateParameter(Fields.UserInfo.IsEnabled, true);
            param[8] = DataSource.CreateParameter(Fields.UserInfo.Email, role.UserAccount.Email);
            param[9] = DataSource.CreateParameter(Fields.UserInfo.ID, role.UserSecurity.ID);

            DataSource.ExecuteNonQuery("UPDATE UserInfo SET Name=?Name,FullName=?FullName,IsAdministrator=?IsAdministrator,CanAdd=?CanAdd,CanDelete=?CanDelete,CanEdit=?CanEdit,CustomSecurity=?CustomSecurity,IsEnabled=?IsEnabled,Email=?Email WHERE ID=?ID", dbTransaction, param);
        }

        /// <summary>
        /// Checks mysql.user by user name only, across all hosts; integrated names are first mapped
        /// to their MySQL form.
        /// </summary>
        private bool MySqlUserExists(string userName, bool integratedSecurity, IDbTransaction dbTransaction)
        {
            if (integratedSecurity)
            {
                userName = MySQLConnectionDataSource.GetMySqlUserNameFromDomainName(userName);
            }

            IDbDataParameter[] param = new IDbDataParameter[1] { this.DataSource.CreateParameter("UserName", userName) };

            return SafeExecuteYesNoQuery(dbTransaction, param, "SELECT 1 FROM mysql.user WHERE User = ?UserName LIMIT 1");
        }
    }
}
