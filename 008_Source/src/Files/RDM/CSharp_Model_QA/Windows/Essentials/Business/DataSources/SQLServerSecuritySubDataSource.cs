/*
 * Implements the SQL Server flavour of the security sub data source: it answers capability
 * questions, resolves and caches who the current user is, and persists users, roles, groups,
 * repositories, passwords and event subscriptions. Capability flags come from the parent
 * connection's kind (SQL Azure, RDMS mode) and from DatabaseVersion thresholds. Most writes open a
 * connection, start a transaction, call stored procedures with named parameters, and commit, or
 * roll back through DatabaseConnectionDataSource.Rollback and report the error. Server logins and
 * database users are handled with T-SQL, some of it on a separate connection to the master
 * catalog, so those steps live outside the main transaction. The cached user, admin flags and
 * connection settings are kept in nullable fields filled on first use, and only the user entity is
 * cleared by ResetUserCache.
 */
namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    using Daldevel.RemoteDesktopManager.Business.Entities;
    using static Daldevel.RemoteDesktopManager.Kernel;
    using Daldevel.RemoteDesktopManager.Managers;
    using Daldevel.RemoteDesktopManager.Properties;
    using Daldevel.Utils;
    using Info;
    using System;
    using System.Data;
    using System.Collections.Generic;
    using System.Data.SqlClient;
    using System.Linq;
    using System.Security;
    using SecurityManager = Daldevel.RemoteDesktopManager.Managers.SecurityManager;
	using System.Text;
	using System.ComponentModel;

    /// <summary>
    /// Security sub data source bound to a SQLServerConnectionDataSource; most members check for
    /// that type through DataSource or Parent and fall back to false, null or base behaviour when
    /// it is absent.
    /// </summary>
    public class SQLServerSecuritySubDataSource : DatabaseSecuritySubDataSource
    {
        /// <summary>
        /// Algorithm name passed to the salted hash helpers whenever a password uses the MD5
        /// format, both when hashing in EncodeUserPassword and when checking in
        /// ValidateUserPassword.
        /// </summary>
        public const string DefaultHashPasswordType = "MD5";

        /// <summary>
        /// Null until RetrieveConnexionSettings reads it, so ConnectionProtocol queries at most
        /// once after a successful read; a failed read sets it to an empty string, which also stops
        /// further attempts.
        /// </summary>
        private string _connectionProtocol;

        /// <summary>
        /// Tri-state cache for IsConnectionSecured: null means not read yet;
        /// RetrieveConnexionSettings sets it from the reader, or to false when the query throws.
        /// </summary>
        private bool? _connexionSettingsEnable;

        /// <summary>
        /// Cached result of the PR_DB_ADMIN check; it is only assigned after the query succeeds, so
        /// a failing query is retried on every read.
        /// </summary>
        private bool? _isDatabaseAdministrator;

        /// <summary>
        /// Cached result of the PR_SYS_ADMIN check, filled and retried the same way as the database
        /// administrator flag.
        /// </summary>
        private bool? _isSystemAdministrator;

        /// <summary>
        /// User entity cached by GetUser; ResetUserCache clears it and SetCachedUserOverrides
        /// writes into it, so all three share this one instance.
        /// </summary>
        private UserEntity _userEntity;

        /// <summary>
        /// Raw, unexpanded login name remembered by CurrentLoggedUserName; variables are expanded
        /// on each read, not when it is stored.
        /// </summary>
        private string _currentLoggedUserName;

        /// <summary>
        /// Format used for newly hashed passwords; it selects the branch in EncodeUserPassword and
        /// is sent as iPasswordFormat to the V3 and V4 password procedures.
        /// </summary>
        private UserEntityPasswordFormat _defaultUserEntityPasswordFormat = UserEntityPasswordFormat.SHA256;

        public SQLServerSecuritySubDataSource()
		{
		    
		}

        /// <summary>
        /// Resolves the name in a fixed priority: no SQL Server parent, then database login mode,
        /// then the cached name, then integrated or account mode, then the connection's user name.
        /// Every returned value goes through VariableManager.ExpandVariables.
        /// </summary>
        public override string CurrentLoggedUserName
		{
			get
		    {
                var parentConnection = this.Parent as SQLServerConnectionDataSource;

                if (parentConnection == null)
                {
                    // Without a SQLServerConnectionDataSource parent there is no server identity
                    // to ask, so the Windows user name is used and nothing is cached.
                    return VariableManager.ExpandVariables(Environment.UserName);
                }

		        // In database-login mode the parent's User is returned directly each time,
		        // bypassing and never filling the cached name.
		        if (this.DataSource.UseDBLogin)
                {
                    return VariableManager.ExpandVariables(parentConnection.User);
                }
                
                if (!string.IsNullOrEmpty(this._currentLoggedUserName))
                {
                    return VariableManager.ExpandVariables(this._currentLoggedUserName);
                }

                // Integrated security and account login mode both authenticate as the Windows
                // identity, so the name is asked from the server rather than taken from the
                // connection settings.
                if (parentConnection.IntegratedSecurity || parentConnection.LoginMode == SqlServerLoginMode.Account)
                {
                    // Offline, the Windows user name is returned without being cached, so the
                    // server lookup is still attempted on a later read once back online.
                    if (OfflineManager.IsOffline)
                    {
                        return VariableManager.ExpandVariables(SecurityManager.CurrentWindowsUserName);
                    }

                    // GetLoggedUserNameSilent returns null on any error; the next check then falls
                    // back to the Windows user name so the cache is never left empty here.
                    this._currentLoggedUserName = this.GetLoggedUserNameSilent();

                    if (string.IsNullOrEmpty(this._currentLoggedUserName))
                    {
                        this._currentLoggedUserName = SecurityManager.CurrentWindowsUserName;
                    }
                }
                else
                {
                    // SQL authentication: the name configured on the connection is cached as is,
                    // even when it is null or empty, which leads to a new resolution on the next
                    // read.
                    this._currentLoggedUserName = parentConnection.ConnectionUserName;
                }
               
                // If expansion yields null the parent's raw User value is returned instead.
                return VariableManager.ExpandVariables(this._currentLoggedUserName) ?? parentConnection.User;	    
            }
        }

        /// <summary>
        /// Builds a connection string identical to the data source's one but with Initial Catalog
        /// forced to master, for login and role statements that must run there. Example: "Data
        /// Source=srv;Initial Catalog=RDM" becomes the same string with Initial Catalog=master.
        /// </summary>
        protected string MasterConnectionString
        {
            get
            {
                SqlConnectionStringBuilder connStrB = null;

                try
                {
                    connStrB = new SqlConnectionStringBuilder(this.DataSource.ConnectionString);
                }
                catch (ArgumentException)
                {
                    // The builder rejects the |DataDirectory| token with an ArgumentException;
                    // replacing it with "." lets the string parse. Any other parse failure leaves
                    // the builder null.
                    if (this.DataSource.ConnectionString.Contains("|DataDirectory|"))
                    {
                        connStrB = new SqlConnectionStringBuilder(this.DataSource.ConnectionString.Replace("|DataDirectory|", "."));
                    }
                }

                if (connStrB != null)
                {
                    connStrB.InitialCatalog = "master";
                    return connStrB.ToString();
                }

                // An empty string signals that no master connection string could be built; callers
                // pass it on to CreateDbConnection unchanged.
                return string.Empty;
            }
        }

        /// <summary>
        /// Get the connection protocol of a Microsoft SQL Server form the database
        /// </summary>
        public override string ConnectionProtocol
        {
            get
            {
                // A null field means the settings were never read successfully; a failed read
                // returns empty without caching, except when RetrieveConnexionSettings threw,
                // which stores an empty string.
                if (this._connectionProtocol == null)
                {
                    if (!this.RetrieveConnexionSettings())
                    {
                        return string.Empty;
                    }
                }

                return this._connectionProtocol;
            }
        }

        public UserEntityPasswordFormat DefaultUserEntityPasswordFormat
        {
            get
            {
                return this._defaultUserEntityPasswordFormat;
            }

            set
            {
                this._defaultUserEntityPasswordFormat = value;
            }
        }
        /// <summary>
        /// Fixed capability answers: the SQL Server implementation supports these features
        /// unconditionally, while the computed flags below depend on version or connection kind.
        /// </summary>
        public override bool IsAdministratorChangePasswordAllowed => true;

        public override bool IsAuthenticationTypeSupported => true;

        /// <summary>
        /// Self-service password change is refused offline, when disabled globally, when the data
        /// source is not SQL Server, and when the connection user is empty or exactly "Windows"
        /// (case-sensitive), the marker used for integrated accounts.
        /// </summary>
        public override bool IsChangePasswordAllowed
        {
            get
            {
                if (OfflineManager.IsOffline)
                {
                    return false;
                }

                if (!SecurityManager.IsChangePasswordAllowed)
                {
                    return false;
                }

                if (!(this.DataSource is SQLServerConnectionDataSource dataSource))
                {
                    return false;
                }

                return !string.IsNullOrEmpty(dataSource.ConnectionUserName) 
                    && dataSource.ConnectionUserName != "Windows";
            }
        }

        public override bool IsConnectionSecured
        {
            get
            {
                // Lazily reads the connection settings once; if the read fails the answer is false
                // for this call.
                if (!this._connexionSettingsEnable.HasValue)
                {
                    if (!this.RetrieveConnexionSettings())
                    {
                        return false;
                    }
                }

                // GetValueOrDefault covers the case where the query returned no row and the field
                // stayed null, giving false.
                return this._connexionSettingsEnable.GetValueOrDefault();
            }
        }

        public override bool IsConnectionUserOverrideSupported => true;

        public override bool IsCreateDatabaseLoginSupported => true;

        public override bool IsCustomRoleSupported => true;

        /// <summary>
        /// Test if the user is Database Administrator
        /// </summary>
        public override bool IsDatabaseAdministrator
        {
            // Database-login mode never reports administrator rights. Otherwise the answer is true
            // when master's sysobjects has at least one row named PR_DB_ADMIN visible to the
            // current connection.
            get
            {
                if (this.DataSource.UseDBLogin)
                {
                    return false;
                }
                
                if (!this._isDatabaseAdministrator.HasValue)
                {
                    try
                    {
                        // A dedicated connection is opened for the check so it does not depend on
                        // any caller transaction.
                        using (var connection = this.DataSource.CreateDbConnection())
                        {                            
                            connection.Open();

                            var retValue = this.DataSource.ExecuteScalar("SELECT COUNT(*) FROM master..sysobjects WHERE NAME = 'PR_DB_ADMIN'", connection, null);
                            this._isDatabaseAdministrator = retValue > 0;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors are logged silently and reported as not administrator without
                        // caching, so the next read queries again.
                        LogManager.LogSilentError(ex);
                        return false;
                    }
                }

                return this._isDatabaseAdministrator.GetValueOrDefault();
            }
        }

        /// <summary>
        /// E-mail notifications follow the DataSource's RDMS mode; any other data source type
        /// answers false.
        /// </summary>
        public override bool IsEmailNotificationSupported
        {
            get
            {
                if (!(this.DataSource is SQLServerConnectionDataSource dataSource))
                {
                    return false;
                }

                return dataSource.IsRDMSMode;
            }
        }

        public override bool IsFixSqlLoginSupported => true;

        public override bool IsGetRepositoryNameSupported => true;

        public override bool IsHasAccessSupported => true;

        public override bool IsLoginEmailSupported => true;

        /// <summary>
        /// Version gate: a schema at 410 or above is required; version 409 answers false.
        /// </summary>
        public override bool IsPermissionChangedSupported => this.DataSource.DatabaseVersion >= 410;

        public override bool IsPrivateVaultDatabaseSupported => true;

        /// <summary>
        /// Reads RDMS mode from Parent rather than DataSource; used to skip SQL login and
        /// permission handling in the save and delete paths.
        /// </summary>
        public bool IsRDMSMode
        {
            get
            {
                if (!(this.Parent is SQLServerConnectionDataSource dataSource))
                {
                    return false;
                }

                return dataSource.IsRDMSMode;
            }
        }

        /// <summary>
        /// Requires both RDMS mode on the data source and Parent.DatabaseVersion of at least 388;
        /// for example RDMS mode with version 387 answers false.
        /// </summary>
        public override bool IsRepositoryNotificationSupported
        {
            get
            {
                if (!(this.DataSource is SQLServerConnectionDataSource dataSource))
                {
                    return false;
                }

                if (dataSource.IsRDMSMode)
                {
                    return base.Parent.DatabaseVersion >= 388;
                }

                return false;
            }
        }

        public override bool IsRepositorySupported => true;

        public override bool IsRepositorySwitchSupported => true;

        public override bool IsSQLWindowsAuthenticationSupported => true;

        public override bool IsSupported => true;
        
        /// <summary>
        /// Same caching and failure rules as IsDatabaseAdministrator, but checking for an object
        /// named PR_SYS_ADMIN in master.
        /// </summary>
        public override bool IsSystemAdministrator
        {
            get
            {
                if (this.DataSource.UseDBLogin)
                {
                    return false;
                }

                if (!this._isSystemAdministrator.HasValue)
                {
                    try
                    {
                        using (var connection = this.DataSource.CreateDbConnection())
                        {                            
                            connection.Open();

                            var retValue = this.DataSource.ExecuteScalar("SELECT COUNT(*) FROM master..sysobjects WHERE NAME = 'PR_SYS_ADMIN'", connection, null);
                            this._isSystemAdministrator = retValue > 0;
                        }
                    }
                    catch (Exception ex)
                    {
                        LogManager.LogSilentError(ex);
                        return false;
                    }
                }

                return this._isSystemAdministrator.GetValueOrDefault();
            }
        }

        /// <summary>
        /// Repository transfer needs DatabaseVersion 397 or higher.
        /// </summary>
        public override bool IsTransferRepositorySupported => this.DataSource.DatabaseVersion >= 397;

        public override bool IsUserAccountSupported => true;

        /// <summary>
        /// Licence type mode is tied to Parent.DatabaseVersion 398 or higher.
        /// </summary>
        public override bool IsUserLicenceTypeModeSupported => base.Parent.DatabaseVersion >= 398;

        /// <summary>
        /// Version 307 or higher adds the must-change-password flag; this gate picks between the
        /// older and newer password procedures in ChangePassword and ResetPassword.
        /// </summary>
        public override bool IsUserMustChangePasswordAtNextLogonSupported => base.Parent.DatabaseVersion >= 307;

        public override bool IsUserProfileJobTitleSupported => true;

        public override bool IsUserProfilePhoneNumbersSupported => true;

        public override bool IsUserProfileSupported => true;

        public override bool IsUserRenameSupported => true;

        public override bool IsUserRoleSupported => true;

        /// <summary>
        /// Windows authentication is offered for any SQL Server parent that is not SQL Azure.
        /// </summary>
        public override bool IsWindowsAuthenticationSupported
        {
            get
            {
                if (!(this.Parent is SQLServerConnectionDataSource dataSource))
                {
                    return false;
                }

                return !dataSource.SqlAzure;
            }
        }

        /// <summary>
        /// Azure detection based on DataSource; used by GetUser, SaveUser, SetUserPassword and the
        /// login helpers to switch to their Azure handling.
        /// </summary>
        protected bool IsSqlAzure
        {
            get
            {
                return this.DataSource is SQLServerConnectionDataSource dataSource && dataSource.SqlAzure;
            }
        }

        /// <summary>
        /// Change a Microsoft SQL User password
        /// </summary>
        /// <param name="oldPassword">Old password to verify</param>
        /// <param name="newPassword">New password to set</param>
        /// <returns>result</returns>
        public override bool ChangePassword(string oldPassword, string newPassword)
        {
            // Self-service change: the old password must be proven, either by ALTER LOGIN with
            // OLD_PASSWORD for SQL logins or by AuthenticateCustom for database-stored users. Any
            // failure returns false; only a committed change updates the stored connection
            // password.
            if (!(this.DataSource is SQLServerConnectionDataSource dataSource))
            {
                return false;
            }

            if (OfflineManager.IsOffline)
            {
                return false;
            }

            // GetUser resolves the current user from CurrentLoggedUserName and caches it, so this
            // reuses the entity if already loaded.
            UserEntity userEntity = this.GetUser();

            if (userEntity == null)
            {
                return false;
            }

            if (!userEntity.UserAccount.IsChangePasswordAllowed)
            {
                return false;
            }

            // When the server user type is only assumed rather than stored, the code refuses to
            // pick a password mechanism.
            if (userEntity.UserSecurity.IsServerUserTypeAssumed)
            {
                return false;
            }

            // SQL logins on Azure get a connection created with isAzure set; every other case uses
            // the default connection.
            bool connectToMaster = dataSource.SqlAzure && userEntity.UserSecurity.ServerUserType == ServerUserType.SQLLogin;

            using (var connection = dataSource.CreateDbConnection(isAzure: connectToMaster))
            {
                connection.Open();

                try
                {
                    using (var paTransaction = connection.BeginTransaction())
                    {
                        try
                        {
                            SqlConnectionStringBuilder connStrB = new SqlConnectionStringBuilder(this.DataSource.ConnectionString);
                            var serverUserType = userEntity.UserSecurity.ServerUserType;
                            // Only SQLLogin and Undefined are handled; any other type returns
                            // false, and the uncommitted transaction is disposed with its using
                            // block.
                            switch (serverUserType)
                            {
                                default:
                                    return false;
                                case ServerUserType.SQLLogin:
                                    // The login name comes from the connection string's User ID,
                                    // falling back to the resolved current user name.
                                    string loginName = connStrB.UserID ?? this.CurrentLoggedUserName;

                                    // Azure user names may be written as name@server; only the
                                    // part before the first '@' is the login, so "user@server"
                                    // becomes "user".
                                    if (dataSource.SqlAzure && !string.IsNullOrEmpty(loginName) && loginName.Contains("@"))
                                    {
                                        loginName = loginName.Split('@').First();
                                    }

                                    // Single quotes are doubled inside the password literals and
                                    // closing brackets doubled inside the bracketed login name,
                                    // per T-SQL quoting; OLD_PASSWORD makes the server itself
                                    // reject a wrong old password.
                                    this.DataSource.ExecuteNonQuery(string.Format("ALTER LOGIN [{0}] WITH PASSWORD='{1}' OLD_PASSWORD='{2}'", loginName == null ? string.Empty : loginName.Replace(@"'", @"''").Replace("]", "]]"), newPassword.Replace(@"'", @"''"), oldPassword.Replace(@"'", @"''")), paTransaction);

                                    // After a successful change the must-change-at-next-logon flag
                                    // is cleared. On Azure this call gets no transaction, so it is
                                    // not undone if the ALTER LOGIN transaction later rolls back.
                                    if (this.IsUserMustChangePasswordAtNextLogonSupported)
                                    {                                        
                                        var prmList = new List<IDbDataParameter>(new []
                                        {
	                                        this.DataSource.CreateParameter("iUserSecurityID", userEntity.UserSecurity.ID),
	                                        this.DataSource.CreateParameter("bMustChangePasswordAtNextLogon", false)
                                        });

                                        if (dataSource.SqlAzure)
                                        {
                                            this.DataSource.ExecuteNonQuery("PR_USER_CHANGE_PASSWORD", prmList.ToArray());
                                        }
                                        else
                                        {
                                            this.DataSource.ExecuteNonQuery("PR_USER_CHANGE_PASSWORD", paTransaction, prmList.ToArray());
                                        }
                                    }
                                    break;
                                case ServerUserType.Undefined:
                                    // Database-stored users have no server login; their old
                                    // password is checked against the stored hash through the data
                                    // source before anything is written.
                                    if (!((SQLServerConnectionDataSource)this.DataSource).AuthenticateCustom(this.CurrentLoggedUserName, oldPassword.ToSecureString()))
                                    {
                                        return false;
                                    }

                                    string encryptedPassword = newPassword;
                                    // EncodeUserPassword replaces the plain text with its hash and
                                    // returns the salt, null for SHA256, according to
                                    // DefaultUserEntityPasswordFormat.
                                    this.EncodeUserPassword(ref encryptedPassword, out string salt);
                                    
                                    // Schemas before version 307 use PR_USER_PASSWORD_SET_ACTION2
                                    // with hash, salt and id only; newer ones use the V4
                                    // procedure, which also stores the format and clears the
                                    // must-change flag.
                                    if (!this.IsUserMustChangePasswordAtNextLogonSupported)
                                    {
                                        int retValue = this.DataSource.ExecuteNonQuery(
                                           "PR_USER_PASSWORD_SET_ACTION2",
                                           paTransaction,
                                           new []
                                           {
                                               this.DataSource.CreateParameter("sPasswordHash", encryptedPassword),
                                               this.DataSource.CreateParameter("sPasswordSalt", salt),
                                               this.DataSource.CreateParameter("iUserSecurityID", userEntity.UserSecurity.ID),
                                           });
                                    }
                                    else
                                    {
                                        int retValue = this.DataSource.ExecuteNonQuery(
                                           "PR_USER_PASSWORD_SET_ACTION_V4",
	                                        paTransaction,
                                       new []
                                            {
	                                            this.DataSource.CreateParameter("sPasswordHash", encryptedPassword),
	                                            this.DataSource.CreateParameter("sPasswordSalt", salt),
	                                            this.DataSource.CreateParameter("bMustChangePasswordAtNextLogon", false),
	                                            this.DataSource.CreateParameter("iPasswordFormat", this.DefaultUserEntityPasswordFormat),
	                                            this.DataSource.CreateParameter("iUserSecurityID", userEntity.UserSecurity.ID),
                                            });
                                    }
                                    break;
                            }

                            paTransaction.Commit();
                        }
                        catch (Exception ex)
                        {
                            // The inner catch rolls back and rethrows so the outer catch converts
                            // every failure into false without leaving the transaction open.
                            DatabaseConnectionDataSource.Rollback(paTransaction);
                            LogManager.LogDebug(ex);
                            throw;
                        }
                    }
                }
                catch
                {
                    return false;
                }                

                // Only after a committed change are the saved settings updated: the remembered
                // password is replaced unless the user is always prompted, options are saved, and
                // the in-memory secure password is always replaced.
                if (!dataSource.AlwaysAskForPassword)
                {
                    dataSource.Password = newPassword;
                }

                OptionManager.SaveOptions(false);

                dataSource.ConnectionPassword = newPassword.ToSecureString();
                return true;
            }
        }

        /// <summary>
        /// Change the Security Provider used to encrypt the repository
        /// </summary>
        /// <param name="securityProvider">The targeted security provider</param>
        /// <param name="configurationResult">The result of the configuration process</param>
        /// <returns>The result of the process</returns>
        public override bool ChangeSecurityProvider(ISecurityProvider securityProvider, SecurityProviderConfigurationResult configurationResult)
        {
            // Re-encrypts the whole database under a new security provider: every repository's
            // connections, including the global repository, are read and saved again with the new
            // provider inside one transaction, then the provider name and configuration are stored
            // in the data source settings.
            if (!(this.Parent is SQLServerConnectionDataSource dataSource) || configurationResult == null)
            {
                return false;
            }

            using (var connection = dataSource.CreateDbConnection(isAzure:false))
            {
                if (connection == null)
                {
                    return false;
                }

                // Repository ids are gathered before the connection is opened; the global
                // repository id is appended because GetRepositories does not supply it here.
                var repositoryIds = dataSource.Security.GetRepositories(true).Select(x => x.ID).ToList();
                repositoryIds.Add(BusinessManager.RepositoryService.GlobalRepositoryID);

                connection.Open();
                using (var transaction = connection.BeginTransaction())
                {
                    try
                    {
                        // The provider is initialised before the first save so SaveConnections can
                        // encrypt with it.
                        securityProvider.Initialize(dataSource, configurationResult);
                        foreach (var repositoryId in repositoryIds)
                        {
                            var connections = dataSource.GetConnections(repositoryId, transaction);
                            // RepositoryID is switched per repository before saving its
                            // connections; after the loop it is left at the last id in the list,
                            // the global repository.
                            dataSource.RepositoryID = repositoryId.ToString();
                            var result = dataSource.SaveConnections(connections, transaction, securityProvider, repositoryId);
                        }

                        // When no settings row exists yet, a new DataSourceSettings is created so
                        // the provider choice is still persisted.
                        var settings = dataSource.GetDataSourceSettings(transaction);

                        if (settings == null)
                        {
                            settings = new DataSourceSettings();
                        }

                        settings.SecurityProviderName = securityProvider.Name;
                        settings.SecurityProviderSettings = configurationResult.Configuration;

                        dataSource.SaveDataSourceSettings(settings, transaction);
                        dataSource.SecurityProvider = securityProvider;
                        
                        transaction.Commit();
                        return true;
                    }
                    catch (Exception ex)
                    {
                        // Any failure rolls back every repository's re-save together and shows the
                        // full exception text to the user.
                        DatabaseConnectionDataSource.Rollback(transaction);
                        UIService.ShowErrorMessage(ex.ToString(), false);
                        return false;
                    }
                }
            }
        }

        /// <summary>
        /// Create a new UserInfoRow based on the DataSource
        /// </summary>
        public override UserInfoRow CreateUserInfo(string userName, bool isSysAdmin)
        {
            // Only builds an in-memory row from the PR_USER_NEW_INFO result schema with a fresh
            // id; nothing is saved. Sysadmins get administrator, add, delete and edit all true;
            // everyone else gets all four false.
            if (!(this.DataSource is SQLServerConnectionDataSource))
            {
                return null;
            }
            
            DataTable DtUserInfo = this.DataSource.GetData("PR_USER_NEW_INFO");
            UserInfoRow drUserInfo = new UserInfoRow(DtUserInfo.NewRow());

            drUserInfo.ID = Guid.NewGuid();
            drUserInfo.Name = userName;

            if (isSysAdmin)
            {
                drUserInfo.IsAdministrator = true;
                drUserInfo.CanAdd = true;
                drUserInfo.CanDelete = true;
                drUserInfo.CanEdit = true;
            }
            else
            {
                drUserInfo.IsAdministrator = false;
                drUserInfo.CanAdd = false;
                drUserInfo.CanDelete = false;
                drUserInfo.CanEdit = false;
            }

            return drUserInfo;
        }

        /// <summary>
        /// Deletes the group, then its user memberships, then moves connections off it through
        /// PR_CONNECTION_SET_INFO_GROUP with audit columns, all in one transaction; any failure
        /// rolls everything back and shows a message.
        /// </summary>
        public override bool DeleteGroupInfo(Guid groupInfoId)
        {
            using (var connection = this.DataSource.CreateDbConnection())
            {                
                connection.Open();

                var transaction = connection.BeginTransaction();

                try
                {
                    //Group
                    int retValue = this.DataSource.ExecuteNonQuery("PR_GROUP_INFO_DELETE",
                        transaction,
                        this.DataSource.CreateParameter("iGroupInfoID", groupInfoId));

                    //Group - User
                    retValue = this.DataSource.ExecuteNonQuery("PR_GROUP_INFO_USER_INFO_DELETE",
                        transaction,
                        this.DataSource.CreateParameter("iGroupInfoID", groupInfoId));

                    //Connection
                    retValue = this.DataSource.ExecuteNonQuery("PR_CONNECTION_SET_INFO_GROUP", transaction,
                       this.DataSource.CreateParameter("iGroupInfoIDToChange", groupInfoId),
                       this.DataSource.CreateParameter("iGroupInfoID", groupInfoId),
                       this.DataSource.CreateParameter("dtUpdated", DateTime.Now.ToUniversalTime()),
                       this.DataSource.CreateParameter("sUpdatedFromHost", ToDBString(SecurityManager.CurrentWindowsUserName, 0)),
                       this.DataSource.CreateParameter("sUpdatedByUser", ToDBString(SecurityManager.CurrentLoggedUserName, 0)),
                       this.DataSource.CreateParameter("iGroupInfoIDToChange2", groupInfoId));

                    transaction.Commit();

                    return true;
                }
                catch (Exception ex)
                {
                    DatabaseConnectionDataSource.Rollback(transaction);
                    LogManager.LogError(ex);
                    UIService.ShowValidationMessage(string.Format(MsgResources.UnableToDeleteTheUserX, ex.Message));
                    return false;
                }
            }
        }

        /// <summary>
        /// A null newRepositoryID is sent as DBNull. iDefaultRepositoryID receives the default
        /// repository id only for schema 318 and above, otherwise a null value.
        /// </summary>
        public override bool DeleteRepository(Guid repositoryId, Guid? newRepositoryID)
        {
            using (var connection = this.DataSource.CreateDbConnection())
            {
                connection.Open();

                var transaction = connection.BeginTransaction();

                try
                {
                    var retValue = this.DataSource.ExecuteNonQuery("PR_REPOSITORY_DELETE",
                        transaction,
                        this.DataSource.CreateParameter("dtUpdated", DateTime.Now.ToUniversalTime()),
                        this.DataSource.CreateParameter("sUpdatedFromHost", ToDBString(SecurityManager.CurrentWindowsUserName, 0)),
                        this.DataSource.CreateParameter("sUpdatedByUser", ToDBString(SecurityManager.CurrentLoggedUserName, 0)),
                        this.DataSource.CreateParameter("iRepositoryID", repositoryId),
                        this.DataSource.CreateParameter("iNewRepositoryID", newRepositoryID.HasValue ? (object)newRepositoryID : DBNull.Value),
                        this.DataSource.CreateParameter("iDefaultRepositoryID", this.DataSource.DatabaseVersion >= 318 ? (object)ConnectionDefinitionManager.DefaultRepositoryID : null));

                    transaction.Commit();

                    return true;
                }
                catch (Exception ex)
                {
                    DatabaseConnectionDataSource.Rollback(transaction);

                    LogManager.LogError(ex);
                    UIService.ShowValidationMessage(MsgResources.UnableToDeleteTheRoleCrLfCrLf + ex.Message);
                    return false;
                }
            }
        }

        /// <summary>
        /// Removes the role's group memberships, then deletes either the user account permission
        /// data (when accounts are supported, which is always true here) or the user record, keyed
        /// by the role's UserAccount.ID.
        /// </summary>
        public override bool DeleteRole(RoleEntity role)
        {
            using (var connection = this.DataSource.CreateDbConnection())
            {
                connection.Open();

                var transaction = connection.BeginTransaction();

                try
                {
                    int retValue = this.DataSource.ExecuteNonQuery("PR_GROUP_INFO_USER_INFO_USER_DELETE",
                        transaction,
                        this.DataSource.CreateParameter("iUserSecurityID", role.UserAccount.ID));

                    if (this.IsUserAccountSupported)
                    {
                       retValue = this.DataSource.ExecuteNonQuery("PR_PERMISSION_INFO_USER_ACCOUNT_DELETE",
                            transaction,
                            this.DataSource.CreateParameter("iUserIDToChange", role.UserAccount.ID),
                            this.DataSource.CreateParameter("iUserAccountID", role.UserAccount.ID),
                            this.DataSource.CreateParameter("dtUpdated", DateTime.Now.ToUniversalTime()),
                            this.DataSource.CreateParameter("sUpdatedFromHost", ToDBString(SecurityManager.CurrentWindowsUserName, 0)),
                            this.DataSource.CreateParameter("sUpdatedByUser", ToDBString(SecurityManager.CurrentLoggedUserName, 0)),
                            this.DataSource.CreateParameter("iUserIDToChange2", role.UserAccount.ID));
                    }
                    else
                    {
                        retValue = this.DataSource.ExecuteNonQuery("PR_USER_DELETE",
                            transaction,
                            this.DataSource.CreateParameter("iUserSecurityID", role.UserAccount.ID));
                    }

                    transaction.Commit();

                    return true;
                }
                catch (Exception ex)
                {                    
                    DatabaseConnectionDataSource.Rollback(transaction);

                    LogManager.LogError(ex);
                    UIService.ShowValidationMessage(MsgResources.UnableToDeleteTheRoleCrLfCrLf + ex.Message);
                    return false;
                }
            }
        }

        /// <summary>
        /// Delete a user and all its references in the database
        /// </summary>
        /// <param name="user">The user to delete</param>
        /// <returns>True on success</returns>
        public override bool DeleteUser(UserEntity user)
        {
            // Deletes in dependency order inside one transaction: group memberships, permissions,
            // password, reassignment of the user's connections, profile, account, then the
            // database user's login mapping. The server login is handled afterwards on a separate
            // master connection.
            using (var connection = this.DataSource.CreateDbConnection())
            {
                connection.Open();

                var transaction = connection.BeginTransaction();

                try
                {
                    //Delete user from group
                    var retValue = this.DataSource.ExecuteNonQuery(
                        "PR_GROUP_INFO_USER_INFO_USER_DELETE",
                        transaction,
                        this.DataSource.CreateParameter("iUserSecurityID", user.UserAccount.ID));

                    //Delete permission info from user
                    retValue = this.DataSource.ExecuteNonQuery("PR_PERMISSION_INFO_USER_SECURITY_DELETE",
                         transaction,
                         this.DataSource.CreateParameter("iUserSecurityID", user.UserAccount.ID));

                    //Delete password
                    retValue = this.DataSource.ExecuteNonQuery("PR_USER_PASSWORD_DELETE",
                       transaction,
                       this.DataSource.CreateParameter("iUserIDToChange", user.UserAccount.ID),
                       this.DataSource.CreateParameter("iUserID", SecurityManager.UserInfoID));

                    //Update item from user's add to current user
                    retValue = this.DataSource.ExecuteNonQuery("PR_CONNECTION_SET_USER_INFO",
                       transaction,
                       this.DataSource.CreateParameter("iUserInfoIDToChange", SecurityManager.UserInfoID),
                       this.DataSource.CreateParameter("iUserIDToChange", user.UserAccount.ID));

                    if (this.IsUserProfileSupported)
                    {
                        retValue = this.DataSource.ExecuteNonQuery("PR_USER_PROFILE_DELETE",
                            transaction,
                            this.DataSource.CreateParameter("iUserProfileID", user.UserProfile.ID));
                    }

                    //Delete User Account
                    if (this.IsUserAccountSupported)
                    {
                        retValue = this.DataSource.ExecuteNonQuery("PR_PERMISSION_INFO_USER_ACCOUNT_DELETE",
                            transaction,
                            this.DataSource.CreateParameter("iUserIDToChange", user.UserAccount.ID),
                            this.DataSource.CreateParameter("iUserAccountID", user.UserAccount.ID),
                            this.DataSource.CreateParameter("dtUpdated", DateTime.Now.ToUniversalTime()),
                            this.DataSource.CreateParameter("sUpdatedFromHost", ToDBString(SecurityManager.CurrentWindowsUserName, 0)),
                            this.DataSource.CreateParameter("sUpdatedByUser", ToDBString(SecurityManager.CurrentLoggedUserName, 0)),
                            this.DataSource.CreateParameter("iUserIDToChange2", user.UserAccount.ID));
                    }
                    else
                    {
                        retValue = this.DataSource.ExecuteNonQuery("PR_USER_DELETE",
                            transaction,
                            this.DataSource.CreateParameter("iUserSecurityID", user.UserAccount.ID));
                    }

                    // The database user, if any, keeps existing but loses its login mapping
                    // through ALTER USER WITH NO LOGIN, with closing brackets doubled in the name.
                    string userName = user.UserSecurity.Name;

                    //Delete the old database user
                    if (this.SQLUserExists(userName, transaction))
                    {
                        var qry = string.Format("ALTER USER [{0}] WITH NO LOGIN", userName.Replace(@"'", @"''").Replace("]", "]]"));
                        retValue = this.DataSource.ExecuteNonQuery(qry, transaction);
                    }

                    // Identity-management users have no SQL login, so the master step is skipped
                    // for them.
                    if (user.UserSecurity.ServerUserType != ServerUserType.IdentityManagement)
                    {
                        using (var masterConnection = this.DataSource.CreateDbConnection(this.MasterConnectionString))
                        {
                            masterConnection.Open();

                            var masterTransaction = masterConnection.BeginTransaction();

                            try
                            {
                                var deleteLoginValue = user.UserSecurity.DeleteSQLLogin;
                                // DeleteSQLLogin decides the login: No keeps it, Yes drops it, and
                                // Default asks the user through a confirmation dialog. In RDMS
                                // mode the login is never dropped.
                                if (deleteLoginValue != DefaultBoolean.No)
                                {
                                    if (this.SQLLoginExists(userName, masterTransaction))
                                    {
                                        if (!this.IsRDMSMode)
                                        {
                                            if (deleteLoginValue == DefaultBoolean.Default)
                                            {
                                                var dialogResult = UIService.ShowConfirmationMessage(string.Format(MsgResources.ASqlServerLoginExistsForThisUserDoWantTodeleteSqlLoginX, user.UserSecurity.Name), false);

                                                if (dialogResult)
                                                {
                                                    deleteLoginValue = DefaultBoolean.Yes;
                                                }
                                            }

                                            if (deleteLoginValue == DefaultBoolean.Yes)
                                            {
                                                var query = string.Format("DROP LOGIN [{0}]", userName.Replace(@"'", @"''").Replace("]", "]]"));
                                                retValue = this.DataSource.ExecuteNonQuery(query, masterTransaction);
                                            }
                                        }
                                    }
                                }

                                // The master transaction commits before the main one, so a dropped
                                // login is not restored if the main commit later fails.
                                masterTransaction.Commit();
                            }
                            catch (Exception)
                            {
                                DatabaseConnectionDataSource.Rollback(masterTransaction);

                                // Rethrowing sends a master failure to the outer catch, which
                                // rolls back the main transaction and reports the error.
                                throw;
                            }
                        }
                    }

                    transaction.Commit();

                    return true;
                }
                catch (Exception ex)
                {
                    DatabaseConnectionDataSource.Rollback(transaction);

                    LogManager.LogError(ex);
                    UIService.ShowValidationMessage(MsgResources.UnableToDeleteTheUserCrLfCrLf + ex.Message);
                    return false;
                }
            }
        }

        public override string GetConnectionOverrides()
        {
            // Reads the override text for this.UserID through PR_USER_GET_UserOverride as a single
            // scalar.
            var prmList = new List<IDbDataParameter>(new[]
            {                
                this.DataSource.CreateParameter("iUserID", this.UserID)
            });

            return this.DataSource.ExecuteScalar<string>("PR_USER_GET_UserOverride", prmList.ToArray());
        }

        public override SubscriptionEntity[] GetSubscriptions(Guid userId)
        {
            // Delegates to the shared reader without a transaction, filtering by user id and not
            // by event type.
            return this.GetSubscriptionInternal(null, false, userId);
        }

        /// <summary>
        /// Get a user object based on the Windows UserName.
        /// </summary>
        /// <returns>Return a user entity or null. </returns>
        public override UserEntity GetUser()
        {
            // Cached: the database is only queried while _userEntity is null; a user not found
            // stays null and is looked up again on the next call.
            if (this._userEntity == null)
            {
                string currentUserName = this.CurrentLoggedUserName;

                string trimedUserName = StringUtils.NullToEmpty(currentUserName);

                // On Azure the sNameNoDomain parameter receives the name passed through
                // StringUtils.TrimAfter with "@", while sName keeps the full name.
                if (this.IsSqlAzure)
                {
                    trimedUserName = StringUtils.TrimAfter(trimedUserName, "@", true);
                }

                // iServerUserType is always sent as 0 here.
                var prmList = new List<IDbDataParameter>(new[]
                {
                    this.DataSource.CreateParameter("iServerUserType", 0),
                    this.DataSource.CreateParameter("sName", currentUserName),
                    this.DataSource.CreateParameter("sNameNoDomain", trimedUserName)
                });

                DataTable dataTable = this.DataSource.GetData("PR_USER_GET_INFO_V4", prmList.ToArray());

                if (dataTable.Rows.Count > 0)
                {
                    DataRow dataRow = dataTable.Rows[0];

                    // Several matches can come back; an exact case-insensitive sName match wins,
                    // otherwise the first row is kept. With debug level Info every matching name
                    // is logged.
                    if (dataTable.Rows.Count > 1)
                    {
                        foreach (DataRow currentRow in dataTable.Rows)
                        {
                            if (((string)currentRow["sName"]).Equals(currentUserName, StringComparison.OrdinalIgnoreCase))
                            {
                                dataRow = currentRow;
                                break;
                            }
                        }

                        if (OptionManager.Options.IsDebugLevel(DebugLevel.Info))
                        {
                            string userNames = string.Empty;

                            foreach (DataRow currentRow in dataTable.Rows)
                            {
                                userNames += Environment.NewLine + (string)currentRow["sName"];
                            }

                            LogManager.LogDebug(string.Format("Warning Security: Here is the id {0} of '{1}' The active directory login conflicts with multiple user account names {2}", this.CurrentLoggedUserName, (string)dataRow["sName"], userNames), DebugLevel.Info, false);
                        }
                    }

                    UserAccountEntity userAccount = UserAccountEntity.ToEntity(dataRow);
                    UserSecurityEntity userSecurity = UserSecurityEntity.ToEntity(dataRow);
                    // When profiles are unsupported an empty profile is created carrying the
                    // security record's id, so the entity is never built without a profile.
                    UserProfileEntity userProfile = this.IsUserProfileSupported ? UserProfileEntity.ToEntity(dataRow) : new UserProfileEntity {ID = userSecurity.ID} ;

                    this._userEntity = new UserEntity(userAccount, userSecurity, userProfile);
                }
                else
                {
                    LogManager.LogDebug(string.Format("Warning Security {0} Was not found in the database.", this.CurrentLoggedUserName), DebugLevel.Info, false);
                }
            }

            return this._userEntity;
        }

        public override int GetUserCount()
        {
            if (this.IsUserProfileSupported)
            {
                // The count reads vUSER_INFO when profiles are supported and vUSER otherwise.
                return this.DataSource.ExecuteScalar("SELECT COUNT(*) FROM [vUSER_INFO]");
            }

            return this.DataSource.ExecuteScalar("SELECT COUNT(*) FROM [vUSER]");
        }

        /// <summary>
        /// Loads the stored hash data of a database-stored (Undefined) user by name. Schemas below
        /// 306 have no iPasswordFormat column, so that select reads four columns instead of five.
        /// </summary>
        public override UserLoginData GetUserLoginData(string userName)
        {
            string cmdString;

            if (this.DataSource.DatabaseVersion < 306)
            {
                cmdString = (@"SELECT 
	                                [iUserPasswordID], 
	                                [sPasswordHash],
	                                [sPasswordSalt],
	                                [iServerUserType]
                                FROM [dbo].[vUSER_PASSWORD] 
                                WHERE [iServerUserType] = @iServerUserType 
                                AND [sName] = @sName");
            }
            else
            {
                cmdString = (@"SELECT
	                                [iUserPasswordID], 
	                                [sPasswordHash],
	                                [sPasswordSalt],
	                                [iServerUserType],
	                                [iPasswordFormat]
                              FROM [dbo].[vUSER_PASSWORD]
                              WHERE [iServerUserType] = @iServerUserType
                              AND [sName] = @sName");
            }

            using (var connection = this.DataSource.CreateDbConnection())
            {
                connection.Open();

                var prmList = new List<IDbDataParameter>(new[]
                {
                    this.DataSource.CreateParameter("sName", userName),
                    this.DataSource.CreateParameter("iServerUserType", ServerUserType.Undefined)
                });

                using (var dataReader = this.DataSource.ExecuteReader(cmdString, connection, prmList.ToArray()))
                {
                    try
                    {
                        // Only the first matching row is used; no row, or an error while reading,
                        // ends with null. Errors from opening the connection or executing the
                        // reader are not caught here.
                        if (dataReader.Read())
                        {
                            UserLoginData loginData = new UserLoginData
                            {
                                UserID = dataReader.GetGuid(0),
                                PasswordHash = DataReaderUtils.ReadString(dataReader, 1),
                                Salt = DataReaderUtils.ReadString(dataReader, 2),
                                ServerUserType = (ServerUserType)DataReaderUtils.ReadInt(dataReader, 3, (int)ServerUserType.WindowsLogin),
                                PasswordFormat = (UserEntityPasswordFormat)DataReaderUtils.ReadInt(dataReader, 4, (int)UserEntityPasswordFormat.MD5) //Default 0 = MD5 -- MD5 DDL Upgrade
                            };

                            return loginData;
                        }
                    }
                    catch (Exception ex)
                    {
                        LogManager.LogSilentError(ex);
                    }
                }
            }

            return null;
        }

        public override Guid[] GetUsersWithSubscription()
        {
            try
            {
                // The first column of each row is read as the user id; any error is logged and
                // null is returned instead of an empty array.
                return this.DataSource.GetData("PR_USER_INFO_WITH_SUBSCRIPTION", null).Rows.Cast<DataRow>().Select(x => (Guid)x[0]).ToArray();
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex);
            }

            return null;
        }

        public override bool IsRepositoryEmpty(Guid repositoryID)
        {
            // A data source that is not SQL Server is treated as empty.
            if (!(this.DataSource is SQLServerConnectionDataSource dataSource))
            {
                return true;
            }

            var prmList = new List<IDbDataParameter>(new[]
            {
                this.DataSource.CreateParameter("iRepositoryID", repositoryID)
            });
            var count = dataSource.ExecuteScalar("PR_REPOSITORY_IS_EMPTY", prmList.ToArray());
            // Empty means the procedure's scalar count is exactly zero.
            return count == 0;
        }

        /// <summary>
        /// Set a new password for a specific user
        /// </summary>
        /// <param name="user">The user to reset</param>
        /// <param name="newPassword">New password that will be set</param>
        /// <returns>True on success</returns>
        public override bool ResetPassword(UserEntity user, string newPassword)
        {
            // Administrative reset: no old password is checked. SQL logins get ALTER LOGIN WITH
            // PASSWORD; database-stored users get a freshly hashed password. Integrated SQL logins
            // and other user types return false without committing.
            if (!(this.DataSource is SQLServerConnectionDataSource dataSource))
            {
                return false;
            }            

            // As in ChangePassword, SQL logins on Azure get a connection created with isAzure set.
            bool connectToMaster = dataSource.SqlAzure && user.UserSecurity.ServerUserType == ServerUserType.SQLLogin;

            using (var connection = dataSource.CreateDbConnection(isAzure: connectToMaster))
            {
                connection.Open();

                var transaction = connection.BeginTransaction();

                try
                {
                    var type = user.UserSecurity.ServerUserType;
                    switch (type)
                    {
                        case ServerUserType.SQLLogin:
                            if (user.UserSecurity.GetCustomSecurityObject().IntegratedSecurity)
                            {
                                // The early return leaves the transaction uncommitted; it is
                                // disposed together with the connection.
                                return false; //No password attached to an integrated account
                            }
                            else
                            {
                                string query = string.Format("ALTER LOGIN [{0}] WITH PASSWORD='{1}'", user.UserSecurity.Name.Replace(@"'", @"''").Replace("]", "]]"), newPassword.Replace(@"'", @"''"));
                                var i = dataSource.ExecuteNonQuery(query, transaction);

                                // Clears the must-change flag when the schema supports it; with
                                // the Azure connection it runs outside the transaction, otherwise
                                // inside it.
                                if (this.IsUserMustChangePasswordAtNextLogonSupported)
                                {                                    
                                    var PRMList = new List<IDbDataParameter>(new[]
                                    {
                                        this.DataSource.CreateParameter("iUserSecurityID", user.UserAccount.ID),
                                        this.DataSource.CreateParameter("bMustChangePasswordAtNextLogon", false)
                                    });

                                    if (connectToMaster)
                                    {
                                        var d = dataSource.ExecuteNonQuery("PR_USER_CHANGE_PASSWORD", PRMList.ToArray());
                                    }
                                    else
                                    {
                                        dataSource.ExecuteNonQuery("PR_USER_CHANGE_PASSWORD", transaction, PRMList.ToArray());
                                    }
                                }

                                transaction.Commit();
                                return true;
                            }
                        case ServerUserType.Undefined:
                            string password = newPassword;
                            this.EncodeUserPassword(ref password, out var salt);
                            
                            // From version 307 the V3 procedure stores hash, salt, format and a
                            // cleared must-change flag; older schemas only get hash and salt
                            // through ACTION2.
                            if (this.IsUserMustChangePasswordAtNextLogonSupported)
                            {                                
                                var prmList = new List<IDbDataParameter>(new[]
                                {
                                    this.DataSource.CreateParameter("sPasswordHash", password),
                                    this.DataSource.CreateParameter("sPasswordSalt", salt),
                                    this.DataSource.CreateParameter("iUserSecurityID", user.UserAccount.ID),
                                    this.DataSource.CreateParameter("bMustChangePasswordAtNextLogon", false),
                                    this.DataSource.CreateParameter("iPasswordFormat", this.DefaultUserEntityPasswordFormat)
                                });

                                this.DataSource.ExecuteNonQuery("PR_USER_PASSWORD_SET_ACTION_V3", transaction, prmList.ToArray());
                            }
                            else
                            {
                                var prmList = new List<IDbDataParameter>(new[]
                                {
                                    this.DataSource.CreateParameter("sPasswordHash", password),
                                    this.DataSource.CreateParameter("sPasswordSalt", salt),
                                    this.DataSource.CreateParameter("iUserSecurityID", user.UserAccount.ID)
                                });

                                var result = this.DataSource.ExecuteNonQuery("PR_USER_PASSWORD_SET_ACTION2", transaction, prmList.ToArray());
                            }

                            transaction.Commit();
                            return true;
                        default:
                            return false;
                    }
                }
                catch (Exception ex)
                {
                    // Failures roll back and are logged only at debug level, then reported as
                    // false; no message is shown.
                    DatabaseConnectionDataSource.Rollback(transaction);
                    LogManager.LogDebug(ex);
                    return false;
                }
            }
        }

        public override void ResetUserCache()
        {
            // Clears only the cached user entity; the cached login name, admin flags and
            // connection settings stay as they are.
            this._userEntity = null;
        }

        /// <summary>
        /// Save or Update a group
        /// </summary>
        /// <param name="groupInfo">The group to save</param>
        /// <returns>saved state</returns>
        public override SaveDataRowResult SaveGroupInfo(GroupInfoRow groupInfo)
        {
            // Decides insert or update by looking the group up by name. A row carrying an original
            // version is looked up by its original name, so renaming "A" to "B" still finds "A"
            // and updates it.
            using (var connection = this.DataSource.CreateDbConnection())
            {
                connection.Open();

                var transaction = connection.BeginTransaction();

                try
                {
                    var name = groupInfo.Name;

                    if (groupInfo.HasVersion(System.Data.DataRowVersion.Original))
                    {
                        name = groupInfo.OriginalName;
                    }

                    bool update = this.GroupInfoExists(name, transaction);

                    if (update)
                    {
                        // A new row whose name already exists is a duplicate: the transaction is
                        // rolled back, an error shown, and Cancel returned.
                        if (groupInfo.DataRow.RowState == DataRowState.Added)
                        {
                            DatabaseConnectionDataSource.Rollback(transaction);
                            var result = UIService.ShowErrorMessage(MsgResources.TheGroupAlreadyExists, false);

                            return SaveDataRowResult.Cancel;
                        }

                        this.UpdateGroupInfo(groupInfo, transaction);
                    }
                    else
                    {
                        this.AddGroupInfo(groupInfo, transaction);
                    }

                    transaction.Commit();

                    if (update)
                    {
                        return SaveDataRowResult.Update;
                    }

                    return SaveDataRowResult.Insert;
                }
                catch (Exception ex)
                {
                    DatabaseConnectionDataSource.Rollback(transaction);

                    LogManager.LogError(ex);
                    UIService.ShowValidationMessage(MsgResources.UnableToSaveTheGroupCrLfCrLf + ex.Message);
                    return SaveDataRowResult.Cancel;
                }
            }
        }

        /// <summary>
        /// Writes the password inside the caller's transaction without committing. An empty or null
        /// password is stored as a null hash with a null salt; otherwise the hash and salt come
        /// from EncodeUserPassword.
        /// </summary>
        public void SavePassword(UserEntity user, string password, IDbTransaction dbTransaction)
        {
            string salt = null;

            if (!string.IsNullOrEmpty(password))
            {
                this.EncodeUserPassword(ref password, out salt);
            }
            else
            {
                password = null;
            }

            string query;

            IDbDataParameter[] prmList;

            // Schemas below 306 lack the format column, so ACTION2 is used; 306 and above use V3,
            // which also stores iPasswordFormat.
            if (this.DataSource.DatabaseVersion < 306)
            {
                query = "PR_USER_PASSWORD_SET_ACTION2";

                prmList = new[]
                {
                   this.DataSource.CreateParameter("sPasswordHash", password),
                   this.DataSource.CreateParameter("sPasswordSalt", salt),
                   this.DataSource.CreateParameter("iUserSecurityID", user.UserAccount.ID)
                };
            }
            else
            {
                query = "PR_USER_PASSWORD_SET_ACTION_V3";

                prmList = new[]
                {
                  this.DataSource.CreateParameter("sPasswordHash", password),
                  this.DataSource.CreateParameter("sPasswordSalt", salt),
                  this.DataSource.CreateParameter("iPasswordFormat", this.DefaultUserEntityPasswordFormat),
                  this.DataSource.CreateParameter("iUserSecurityID", user.UserAccount.ID)
                };
            }

            var retValue = this.DataSource.ExecuteNonQuery(query, dbTransaction, prmList);
        }

        /// <summary>
        /// Change the RepositoryName based on the ID
        /// </summary>
        /// <param name="repository">The repository to save</param>
        /// <returns>saved state</returns>
        public override SaveDataRowResult SaveRepository(RepositoryEntity repository)
        {
            // Saves a repository in one transaction and rejects a name already used, as checked by
            // RepositoryNameExists with this repository's id and name.
            using (var connection = this.DataSource.CreateDbConnection())
            {
                connection.Open();

                var transaction = connection.BeginTransaction();

                try
                {
                    if (this.RepositoryNameExists(repository, transaction))
                    {
                        DatabaseConnectionDataSource.Rollback(transaction);
                        var result = UIService.ShowErrorMessage(MsgResources.TheRepositoryAlreadyExists, false);

                        return SaveDataRowResult.Cancel;
                    }

                    bool returnValue = this.SaveRepositoryInternal(repository, transaction);

                    // SaveRepositoryInternal returns false for an insert, so a new repository also
                    // gets a root connection saved with the current security provider; when
                    // repositories are locked down by default that root gets the Get role
                    // override.
                    if (!returnValue)
                    {
                        Connection connectionInfo = Connection.CreateRoot();

                        if (DataSourceManager.DataSourceSettings.IsLockedDownByDefault)
                        {
                            connectionInfo.Security.RoleOverride = SecurityRoleOverride.Get;
                        }

                        bool result = this.DataSource.SaveConnections(new[]
                        {
                            connectionInfo
                        }, transaction, SecurityProviderManager.Provider, repository.ID);
                    }

                    transaction.Commit();

                    if (returnValue)
                    {
                        return SaveDataRowResult.Update;
                    }

                    return SaveDataRowResult.Insert;
                }
                catch (Exception ex)
                {
                    DatabaseConnectionDataSource.Rollback(transaction);

                    var result = LogManager.LogError(ex);
                    return SaveDataRowResult.Cancel;
                }
            }
        }

        /// <summary>
        /// Save or Update the role definition
        /// </summary>
        /// <param name="role">Role to save</param>
        /// <param name="userGroupInfos">Group to add to role</param>
        /// <returns>returns if the role as been Edited or Inserted</returns>
        public override SaveDataRowResult SaveRole(RoleEntity role, Guid[] userGroupInfos)
        {
            // Saves the role record and then replaces its group memberships in one transaction; a
            // true result from SaveUserInternal is reported as Update, false as Insert.
            using (var connection = this.DataSource.CreateDbConnection())
            {                
                connection.Open();

                var transaction = connection.BeginTransaction();

                try
                {
                    bool result = this.SaveUserInternal(role, transaction);
                    bool groupsResult = this.SaveRoleInfoGroups(role, userGroupInfos, transaction);

                    transaction.Commit();

                    if (result)
                    {
                        return SaveDataRowResult.Update;
                    }

                    return SaveDataRowResult.Insert;
                }
                catch (Exception ex)
                {
                    return ProcessUnableToSaveUserInfo(transaction, ex);
                }
            }
        }

        /// <summary>
        /// Replace semantics: every existing group membership of the role's security id is deleted,
        /// then AddUserGroupInfos adds the given list. Always returns true; errors propagate to the
        /// caller.
        /// </summary>
        public bool SaveRoleInfoGroups(RoleEntity role, Guid[] userGroupInfos, IDbTransaction dbTransaction)
        {
            var userId = role.UserSecurity.ID;

            var prmList = new List<IDbDataParameter>(new[]
            {   
                this.DataSource.CreateParameter("iUserSecurityID", userId)
            });
            var retValue = this.DataSource.ExecuteNonQuery("PR_GROUP_INFO_USER_INFO_USER_DELETE", dbTransaction, prmList.ToArray());

            this.AddUserGroupInfos(userId, userGroupInfos, dbTransaction);
            return true;
        }

        /// <summary>
        /// Saves each subscription in order under a RepeatableRead transaction.
        /// SaveSubscriptionInternal catches its own errors and marks that item Failure, so one bad
        /// item does not stop the rest, and commit runs regardless.
        /// </summary>
        public override SaveInfoItem[] SaveSubscriptions(SubscriptionEntity[] subscriptions)
        {
            using (IDbConnection connection = this.DataSource.CreateDbConnection())
            {
                connection.Open();

                using (IDbTransaction transaction = connection.BeginTransaction(IsolationLevel.RepeatableRead))
                {
                    var result = subscriptions.Select(x => this.SaveSubscriptionInternal(transaction, x)).ToArray();

                    transaction.Commit();
                    return result;
                }
            }
        }

        /// <summary>
        /// SecurityKeyInfos
        /// </summary>
        public override bool SaveTwoFactorInfo(string userSecurityEntityID, TwoFactorInfo twoFactorInfo)
        {
            // The user id and two-factor data are wrapped in a SecurityKeyInfo and stored as its
            // XML in sSecurityInfo; any database error is logged and reported as false.
            var prmList = new List<IDbDataParameter>();
            Info.SecurityKeyInfo securityKeyInfo = new Info.SecurityKeyInfo();
            securityKeyInfo.UserInfoID = userSecurityEntityID;
            securityKeyInfo.TwoFactorInfo = twoFactorInfo;
            prmList.Add(this.DataSource.CreateParameter("sSecurityInfo", securityKeyInfo.ToXml()));
            prmList.Add(this.DataSource.CreateParameter("iUserSecurityID", userSecurityEntityID));

            try
            {
                var result = this.DataSource.ExecuteNonQuery("PR_USER_SECURITY_SET_TWO_FACTOR_INFO", prmList.ToArray());
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Save or Update the user definition
        /// </summary>
        /// <param name="user">User to save</param>
        /// <param name="editMode">Specify if the user already exists</param>
        /// <param name="password">New password</param>
        /// <param name="customData">Specific information for couple Connection DataSource SubDataSource</param>
        /// <param name="userGroupInfos">Group membership to add</param>
        /// <returns>Return the result of the process</returns>
        public override SaveDataRowResult SaveUser(UserEntity user, bool editMode, string password, SecuritySubDataSource.SaveUserInfoCustomData customData, Guid[] userGroupInfos)
        {
            // SQL Azure uses the V5 path, which splits login and user creation over separate
            // connections; every other server uses V4 with a single transaction. A customData that
            // is not the advanced type arrives as null and both paths return Cancel.
            if (this.IsSqlAzure)
            {
                return SaveUserOnV5(user, editMode, password, customData as SecuritySubDataSource.SaveUserInfoAdvancedCustomData, userGroupInfos);
            }

            return SaveUserOnV4(user, editMode, password, customData as SecuritySubDataSource.SaveUserInfoAdvancedCustomData, userGroupInfos);
        }

        /// <summary>
        /// Same replace semantics as SaveRoleInfoGroups, keyed by the user's security id.
        /// </summary>
        public bool SaveUserInfoGroups(UserEntity user, Guid[] userGroupInfos, IDbTransaction dbTransaction)
        {
            {
                var prmList = new List<IDbDataParameter>(new[]
                {   
                    this.DataSource.CreateParameter("iUserSecurityID", user.UserSecurity.ID)
                });
                var retValue = this.DataSource.ExecuteNonQuery("PR_GROUP_INFO_USER_INFO_USER_DELETE", dbTransaction, prmList.ToArray());
            }

            this.AddUserGroupInfos(user.UserSecurity.ID, userGroupInfos, dbTransaction);
            return true;
        }

        public override void SetCachedUserOverrides(string value)
        {
            // Only updates an already cached user; with nothing cached the value is dropped and
            // will come from the database on the next GetUser.
            if (this._userEntity == null)
            {
                return;
            }

            this._userEntity.UserAccount.ConnectionOverrides = value;
        }
        /// <summary>
        /// Stores the reset-two-factor flag for one user; failures are logged and not reported to
        /// the caller.
        /// </summary>
        public override void SetResetTwoFactor(string userID, bool resetTwoFactor)
        {
            var prmList = new List<IDbDataParameter>();
            prmList.Add(this.DataSource.CreateParameter("bResetTwoFactor", resetTwoFactor));
            prmList.Add(this.DataSource.CreateParameter("iUserSecurityID", userID));

            try
            {
                var result = this.DataSource.ExecuteNonQuery("PR_USER_SECURITY_SET_RESET_TWO_FACTOR", prmList.ToArray());
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex);
            }
        }

        /// <summary>
        /// Non-SQL Server or missing data sources fall back to the base list. A security manager
        /// override supplies its own list; otherwise SQL logins and Undefined users are offered,
        /// plus IdentityManagement on Azure.
        /// </summary>
        public override ServerUserType[] SupportedServerUserTypes()
        {
            if (this.DataSource == null)
            {
                return base.SupportedServerUserTypes();
            }

            if (!(this.DataSource is SQLServerConnectionDataSource dataSource))
            {
                return base.SupportedServerUserTypes();
            }

            if (dataSource.SecurityManagerOverride == null)
            {
                if (dataSource.SqlAzure)
                {
                    return new[] { ServerUserType.SQLLogin, ServerUserType.Undefined, ServerUserType.IdentityManagement };
                }

                return new[] { ServerUserType.SQLLogin, ServerUserType.Undefined };
            }

            return dataSource.SecurityManagerOverride.SupportedServerUserTypes();
        }

        /// <summary>
        /// Unlocks every named user in one transaction, so one failure rolls back all of them. An
        /// empty array commits nothing and still returns Update.
        /// </summary>
        public override SaveDataRowResult UnlockUsers(string[] users)
        {
            using (var connection = this.DataSource.CreateDbConnection())
            {
                connection.Open();

                var transaction = connection.BeginTransaction();

                try
                {
                    foreach (var userName in users)
                    {
                        var prmList = new List<IDbDataParameter>(new[]
                        {
                            this.DataSource.CreateParameter("sName", userName)
                        });

                        var retValue = this.DataSource.ExecuteNonQuery("PR_USER_UNLOCK", transaction, prmList.ToArray());
                    }

                    transaction.Commit();

                    return SaveDataRowResult.Update;
                }
                catch (Exception ex)
                {
                    DatabaseConnectionDataSource.Rollback(transaction);

                    LogManager.LogError(ex);
                    UIService.ShowValidationMessage(MsgResources.UnableToSaveTheGroupCrLfCrLf + ex.Message);
                    return SaveDataRowResult.Cancel;
                }
            }
        }

        /// <summary>
        /// Change the userName Securely
        /// </summary>
        /// <param name="user"></param>
        /// <returns>Change state</returns>
        public override bool UpdateUserName(UserEntity user)
        {
            // Only Undefined users and non-integrated SQL logins can be renamed; integrated logins
            // have no SQL login to rename, and other types return false.
            if (user == null)
            {
                return false;
            }

            if (user.UserSecurity.ServerUserType != ServerUserType.Undefined)
            {
                if (user.UserSecurity.ServerUserType != ServerUserType.SQLLogin || user.UserSecurity.GetCustomSecurityObject().IntegratedSecurity) //IntegratedSecurity => No SQL Server Login/User
                {
                    return false;
                }
            }

            using (var connection = this.DataSource.CreateDbConnection())
            {
                connection.Open();

                var transaction = connection.BeginTransaction();

                try
                {
                    var prmList = new List<IDbDataParameter>(new[]
                    {
                        this.DataSource.CreateParameter("sName", user.UserSecurity.Name),
                        this.DataSource.CreateParameter("iUserSecurityID", user.UserSecurity.ID)
                    });

                    // The old name is read by id before anything changes, because ALTER LOGIN
                    // needs the current login name; the sName parameter is passed but the query
                    // only uses iUserSecurityID.
                    var oldUserName = this.DataSource.ExecuteScalar<string>("SELECT [sName] FROM [dbo].[USER_SECURITY] WHERE [iUserSecurityID]=@iUserSecurityID", transaction, prmList.ToArray());

                    // Only SQL logins are renamed on the server, with closing brackets doubled in
                    // both bracketed names; for Undefined users the method commits without changes
                    // and returns true.
                    if (user.UserSecurity.ServerUserType == ServerUserType.SQLLogin) //Not Undefined
                    {
                        var query = string.Format("ALTER LOGIN [{0}] WITH NAME=[{1}]", oldUserName.Replace(@"'", @"''").Replace("]", "]]"), user.UserSecurity.Name.Replace(@"'", @"''").Replace("]", "]]"));
                        var retValue = this.DataSource.ExecuteNonQuery(query, transaction);
                    }

                    transaction.Commit();
                    return true;
                }
                catch (Exception ex)
                {
                    // This path rolls back directly on the transaction, then logs silently and
                    // returns false.
                    transaction.Rollback();
                    var result = LogManager.LogSilentError(ex);

                    return false;
                }
            }
        }

        public override bool ValidateUserName(string userName, bool integratedSecurity, bool isNew)
        {
            // A null or empty name is rejected without a message.
            if (string.IsNullOrEmpty(userName))
            {
                return false;
            }

            // A backslash marks a domain account, so a new non-integrated user such as DOMAIN\name
            // is rejected with a message advising Windows authentication; existing users are not
            // checked.
            if (!integratedSecurity && userName.Contains(@"\") && isNew)
            {
                var result = UIService.ShowErrorMessage(MsgResources.TheUserNameIsInvalidUseTheWindowsAuthentication, false);
                return false;
            }

            return true;
        }

        public bool ValidateUserPassword(UserLoginData loginData, SecureString password)
        {
            // MD5 records are verified by re-hashing the given password with the stored salt and
            // comparing strings; SHA256 records go through
            // AdvancedEncryptionManager.VerifyHashedPassword, which takes only the stored hash and
            // no separate salt. Any other format fails.
            if (loginData.PasswordFormat == UserEntityPasswordFormat.MD5)
            {
                string hashedPassword = EncryptionManager.HashPassword(password.FromSecureString(), loginData.Salt, DefaultHashPasswordType);
                return loginData.PasswordHash == hashedPassword;
            }
            else if (loginData.PasswordFormat == UserEntityPasswordFormat.SHA256)
            {
                return AdvancedEncryptionManager.VerifyHashedPassword(loginData.PasswordHash, password.FromSecureString());
            }

            return false;
        }


        protected override string GetUsersSQL(Guid? userId = null)
        {
            // Picks the user-account variant of the select when accounts are supported; a userId
            // only appends the id filter clause, and its parameter value is not attached here.
            var qry = this.IsUserAccountSupported ? QueryResourcesV4.SecurityQry_UserSelectUserAccount : QueryResourcesV4.SecurityQry_UserSelect;
            if (userId != null)
            {
                return qry + QueryResourcesV4.SecurityQry_UserSelect_FilterID_Where;
            }
            else
            {
                return qry;
            }
        }

        /// <summary>
        /// Create a new Microsoft SQL Login
        /// </summary>
        /// <param name="userName">User name</param>
        /// <param name="passwordToSet">Password of the login</param>
        /// <param name="useIntegratedWindowsAuthentication">Boolean who will define if the user is Integrated</param>
        /// <param name="connection">The IDbConnection</param>
        /// <param name="dbTransaction">The transaction, used instead of the connection when set</param>
        private void ModifyUserLogin(string userName, string passwordToSet, bool useIntegratedWindowsAuthentication, IDbConnection connection, IDbTransaction dbTransaction)
        {
            // Builds a CREATE LOGIN statement: FROM WINDOWS with master as default database for
            // integrated accounts, otherwise a password login with expiration and policy checks
            // off. Quotes are doubled in the password and closing brackets in the name.
            string sqlCmdTxt;

            if (useIntegratedWindowsAuthentication)
            {
                sqlCmdTxt = string.Format("CREATE LOGIN [{0}] FROM WINDOWS WITH DEFAULT_DATABASE=[master] ", userName.Replace(@"'", @"''").Replace("]", "]]"));
            }
            else
            {
                sqlCmdTxt = string.Format("CREATE LOGIN [{0}] WITH PASSWORD='{1}', CHECK_EXPIRATION=OFF, CHECK_POLICY=OFF ", userName.Replace(@"'", @"''").Replace("]", "]]"), passwordToSet.Replace(@"'", @"''"));
            }

            // Runs on the caller's transaction when one is given, otherwise directly on the
            // connection.
            if (dbTransaction == null)
            {
                var retValue = this.DataSource.ExecuteNonQuery(sqlCmdTxt, connection, null);
            }
            else
            {
                var retValue = this.DataSource.ExecuteNonQuery(sqlCmdTxt, dbTransaction, null);
            }
        }

        /// <summary>
        /// Runs on the connection when no transaction is given and returns; otherwise runs inside
        /// the transaction.
        /// </summary>
        private void CreateSQLUser(string userName, IDbConnection connection, IDbTransaction dbTransaction = null)
        {
            string query = string.Format("", userName.Replace(@"'", @"''"));

            if (dbTransaction == null)
            {
                var retValue = this.DataSource.ExecuteNonQuery(query, connection, null);
                return;
            }

            this.DataSource.ExecuteNonQuery(query, dbTransaction, null);
        }

        /// <summary>
        /// MD5 generates a new salt and stores a salted hash in password; SHA256 replaces password
        /// with its hash and leaves the salt null.
        /// </summary>
        private void EncodeUserPassword(ref string password, out string salt)
        {
            if (this.DefaultUserEntityPasswordFormat == UserEntityPasswordFormat.MD5)
            {
                salt = EncryptionUtils.GenerateSalt();
                password = EncryptionUtils.HashPassword(password, salt, DefaultHashPasswordType);
                return;
            }

            if (this.DefaultUserEntityPasswordFormat == UserEntityPasswordFormat.SHA256)
            {
                password = AdvancedEncryptionManager.HashPassword(password);
            }

            salt = null;
        }

        private string CreateUserLoginQuery(bool grant, string permission, string userName)
        {
            string query = "";
            string action = grant ? "" : "";

            return string.Format(query, action, permission, userName.Replace(@"'", @"''"));
        }

        /// <summary>
        /// Any error is logged silently and null is returned, which makes CurrentLoggedUserName
        /// fall back to the Windows user name.
        /// </summary>
        private string GetLoggedUserNameSilent()
        {
            try
            {
                return this.DataSource.ExecuteScalar<string>("");
            }
            catch (Exception ex)
            {
                LogManager.LogSilentError(ex);
            }

            return null;
        }

        /// <summary>
        /// Shared subscription reader: an optional user id is bound as a UniqueIdentifier parameter
        /// and an optional event type as NVarChar text. It returns null when there are no rows or
        /// on error, and skips rows ReadSubscription rejects.
        /// </summary>
        private SubscriptionEntity[] GetSubscriptionInternal(IDbTransaction transaction, bool includeAll, Guid? userID = null, EventSubscriptionType? eventSubscriptionType = null)
        {
            try
            {
                string query = includeAll ? "" : "";
                bool hasCondition = !includeAll;
                var prmList = new List<IDbDataParameter>();

                if (userID.HasValue)
                {
                    query = string.Format("", query, hasCondition ? "" : "", "");

                    IDbDataParameter userParameter = new SqlParameter("iUserID", SqlDbType.UniqueIdentifier);
                    userParameter.Value = userID.Value;
                    prmList.Add(userParameter);

                    hasCondition = true;
                }

                if (eventSubscriptionType.HasValue)
                {
                    query = string.Format("", query, hasCondition ? "" : "", "");

                    IDbDataParameter typeParameter = new SqlParameter("sEventSubscriptionType", SqlDbType.NVarChar);
                    typeParameter.Value = eventSubscriptionType.Value.ToString();
                    prmList.Add(typeParameter);
                }

                DataTable dataTable = this.DataSource.GetData(query, prmList.ToArray());

                if (dataTable == null || dataTable.Rows.Count == 0)
                {
                    return null;
                }

                var subscriptions = new List<SubscriptionEntity>();

                foreach (DataRow dataRow in dataTable.Rows)
                {
                    SubscriptionEntity subscription = this.ReadSubscription(dataRow);

                    if (subscription != null)
                    {
                        subscriptions.Add(subscription);
                    }
                }

                return subscriptions.ToArray();
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex);
                return null;
            }
        }

        private void ConfigureDBUserLoginOnSysAdmin(UserEntity userEntity, IDbTransaction dbTransaction, string userName)
        {
            try
            {
                // Administrators are treated as able to add regardless of CanAdd; a failing
                // statement is logged at info level and swallowed, so the caller continues.
                bool cbAdd = userEntity.UserSecurity.CanAdd || userEntity.UserSecurity.IsAdministrator;

                string tmpStr = this.CreateUserLoginQuery(cbAdd, "", userName);
                var retValue = this.DataSource.ExecuteNonQuery(tmpStr, dbTransaction);

            }
            catch (Exception exception)
            {
                LogManager.LogInfo("", Environment.NewLine, exception.Message);
            }
        }

        /// <summary>
        /// Tries the statement inside the caller's transaction first; if that throws, it retries on
        /// a separate master connection outside the transaction, and only logs when both attempts
        /// fail.
        /// </summary>
        private void SetDatabaseRoleMember(UserEntity userEntity, IDbTransaction dbTransaction)
        {
            try
            {
                string query = string.Format("", userEntity.UserSecurity.IsAdministrator ? "PR_DB_ADMIN" : "PR_DB_USER", userEntity.UserSecurity.Name.Replace(@"'", @"''"));
                this.DataSource.ExecuteNonQuery(query, dbTransaction);
            }
            catch (Exception exception)
            {
                try
                {
                    using (var masterConnection = this.DataSource.CreateDbConnection(this.MasterConnectionString))
                    {
                        masterConnection.Open();

                        string format = "";
                        string role = userEntity.UserSecurity.IsAdministrator ? "" : "";

                        string masterQuery = string.Format(format, role, userEntity.UserSecurity.Name.Replace(@"'", @"''"));
                        var retValue = this.DataSource.ExecuteNonQuery(masterQuery, masterConnection, null);
                    }
                }
                catch (Exception masterException)
                {
                    LogManager.LogInfo("", Environment.NewLine, exception.Message, masterException.Message);
                }
            }
        }

        private void GrantDeletePermission(UserEntity userEntity, IDbTransaction dbTransaction, string userName)
        {
            try
            {
                // Administrators count as able to delete; the second statement also counts
                // CanEdit, so editors get that grant without delete rights. Failures are logged
                // and swallowed.
                bool canDelete = userEntity.UserSecurity.CanDelete || userEntity.UserSecurity.IsAdministrator;

                string query = this.CreateUserLoginQuery(canDelete, "", userName);
                var retValue = this.DataSource.ExecuteNonQuery(query, dbTransaction);

                canDelete = canDelete || userEntity.UserSecurity.CanEdit;
                query = "";
                query = string.Format(query, canDelete ? "" : "", userName.Replace(@"'", @"''"));
                this.DataSource.ExecuteNonQuery(query, dbTransaction);
            }
            catch (Exception exception)
            {
                LogManager.LogInfo("", Environment.NewLine, exception.Message);
            }
        }

        private void GrantEditPermission(UserEntity userEntity, IDbTransaction dbTransaction, string userName)
        {
            try
            {
                // Edit rights follow CanEdit or administrator status; failures are logged and
                // swallowed like the other grant helpers.
                bool canEdit = userEntity.UserSecurity.CanEdit || userEntity.UserSecurity.IsAdministrator;

                string query = this.CreateUserLoginQuery(canEdit, "", userName);
                var retValue = this.DataSource.ExecuteNonQuery(query, dbTransaction);
            }
            catch (Exception exception)
            {
                LogManager.LogInfo("", Environment.NewLine, exception.Message);
            }
        }

        /// <summary>
        /// Statement runs inside the caller's transaction; a failure is logged at info level and
        /// does not stop the sequence in SetPublicGetUserProfile.
        /// </summary>
        private void ResetUserPermissions(IDbTransaction dbTransaction, string userName)
        {
            try
            {
                string query = string.Format("", userName.Replace(@"'", @"''"));
                var retValue = this.DataSource.ExecuteNonQuery(query, dbTransaction);
            }
            catch (Exception exception)
            {
                LogManager.LogInfo("", Environment.NewLine, exception.Message);
            }
        }

        /// <summary>
        /// Picks one of two statements by IsAdministrator, each extended when user accounts are
        /// supported; errors are logged and swallowed.
        /// </summary>
        private void GrantAdministratorPermissions(UserEntity userEntity, IDbTransaction dbTransaction, string userName)
        {
            try
            {
                string query;

                if (userEntity.UserSecurity.IsAdministrator)
                {
                    query = "" + (this.IsUserAccountSupported ? "" : string.Empty);
                    query = string.Format(query, userName.Replace(@"'", @"''"));
                    var retValue = this.DataSource.ExecuteNonQuery(query, dbTransaction);
                }
                else
                {
                    query = "" + (this.IsUserAccountSupported ? "" : string.Empty);
                    query = string.Format(query, userName.Replace(@"'", @"''"));
                    this.DataSource.ExecuteNonQuery(query, dbTransaction);
                }
            }
            catch (Exception exception)
            {
                LogManager.LogInfo("", Environment.NewLine, exception.Message);
            }
        }

        /// <summary>
        /// Runs directly on the given connection, not in a transaction; non-administrators get an
        /// extra statement first, and any failure is only logged at debug level.
        /// </summary>
        private void ConfigureDBSALoginOnSysAdmin(UserEntity userEntity, IDbConnection connection)
        {
            try
            {
                string query;

                if (!userEntity.UserSecurity.IsAdministrator)
                {
                    query = string.Format("", "", userEntity.UserSecurity.Name.Replace(@"'", @"''"), string.Empty, this.IsSqlAzure ? "" : "");
                    this.DataSource.ExecuteNonQuery(query, connection, null);
                }

                query = string.Format("", "", userEntity.UserSecurity.Name.Replace(@"'", @"''"), userEntity.UserSecurity.IsAdministrator ? "" : string.Empty, this.IsSqlAzure ? "" : "");
                var retValue = this.DataSource.ExecuteNonQuery(query, connection, null);
            }
            catch (Exception ex)
            {
                LogManager.LogDebug(ex);
            }
        }

        /// <summary>
        /// Inserts through PR_REPOSITORY_SET_INFO with UTC created and updated times and the
        /// current user and Windows names truncated by ToDBString for audit.
        /// </summary>
        private void InsertRepository(RepositoryEntity repository, IDbTransaction transaction)
        {
            var prmList = new List<IDbDataParameter>(new[]
            {   
                this.DataSource.CreateParameter("iRepositoryID", repository.ID),
                this.DataSource.CreateParameter("sName", repository.Name),
                this.DataSource.CreateParameter("sDescription", repository.Description),
                this.DataSource.CreateParameter("dtUpdated", DateTime.Now.ToUniversalTime()),
                this.DataSource.CreateParameter("dtCreated", DateTime.Now.ToUniversalTime()),
                this.DataSource.CreateParameter("sUpdatedByUser", ToDBString(SecurityManager.CurrentLoggedUserName, 0)),
                this.DataSource.CreateParameter("sUpdatedFromHost", ToDBString(SecurityManager.CurrentWindowsUserName, 0))
            });
            var retValue = this.DataSource.ExecuteNonQuery("PR_REPOSITORY_SET_INFO", transaction, prmList.ToArray());
        }

        /// <summary>
        /// Runs on the connection when no transaction is given; otherwise runs within the
        /// transaction.
        /// </summary>
        private void CreateSQLLogin(string userName, IDbConnection connection, IDbTransaction dbTransaction = null)
        {
            string query = string.Format("", userName.Replace(@"'", @"''"));

            if (dbTransaction == null)
            {
                var retValue = this.DataSource.ExecuteNonQuery(query, connection, null);
                return;
            }

            var result = this.DataSource.ExecuteNonQuery(query, dbTransaction, null);
        }

        /// <summary>
        /// Fills both connection-setting caches from the first row: column 0 as the protocol and
        /// column 1 as the secured flag, with DBNull read as false. A null reader returns false; no
        /// row returns true yet leaves both fields null.
        /// </summary>
        private bool RetrieveConnexionSettings()
        {
            try
            {
                using (var connection = this.DataSource.CreateDbConnection())
                {
                    connection.Open();

                    using (var dataReader = this.DataSource.ExecuteReader("", connection, null))
                    {
                        if (dataReader == null)
                        {
                            return false;
                        }

                        if (dataReader.Read())
                        {
                            this._connectionProtocol = dataReader.GetString(0);
                            this._connexionSettingsEnable = !dataReader.IsDBNull(1) && dataReader.GetBoolean(1);
                        }

                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                // On error both caches get definite values, empty and false, so later reads do not
                // query again.
                this._connectionProtocol = string.Empty;
                this._connexionSettingsEnable = false;
                LogManager.LogDebug(ex);
                return false;
            }
        }

        /// <summary>
        /// Tries each candidate query in turn: the first truthy answer returns true. If at least
        /// one query ran without error the answer is false. If every query threw, all errors are
        /// logged and the first is rethrown. On Azure the first candidate is skipped.
        /// </summary>
        private bool SQLLoginExists(string UserName, IDbTransaction DbTransaction)
        {
            var queries = new[] { "", "", "", "", "" };

            if (this.IsSqlAzure)
            {
                queries = queries.Skip(1).ToArray();
            }

            var exceptions = new List<Exception>();
            bool anyQueryExecuted = false;

            foreach (var query in queries)
            {
                try
                {
                    var prmList = new[]
                    {
                        this.DataSource.CreateParameter("sName", UserName)
                    };

                    if (Convert.ToBoolean(this.DataSource.ExecuteScalar(query, DbTransaction, prmList)))
                    {
                        return true;
                    }

                    anyQueryExecuted = true;
                }
                catch (Exception ex)
                {
                    exceptions.Add(ex);
                }
            }

            if (anyQueryExecuted)
            {
                return false;
            }

            if (exceptions.Any())
            {
                exceptions.ForEach(ex => LogManager.LogSilentError(ex));
                throw exceptions.First();
            }

            return false;
        }

        private void UpdateSQLLoginName(string UserOrLogin, IDbConnection Connection)
        {
            // Does nothing on a null or closed connection; otherwise runs in its own transaction,
            // and an error is logged at info level and rolled back rather than thrown.
            if (Connection == null)
            {
                return;
            }

            if (Connection.State != ConnectionState.Open)
            {
                return;
            }

            var transaction = Connection.BeginTransaction();

            try
            {
                this.UpdateSQLLoginName(UserOrLogin, transaction);
                transaction.Commit();
            }
            catch (Exception ex)
            {
                LogManager.LogDebug(ex.Message, DebugLevel.Info, false);
                transaction.Rollback();
            }
        }

        /// <summary>
        /// Runs sp_addlogin with the name inside the caller's transaction, doubling quotes in the
        /// name; errors propagate.
        /// </summary>
        private void UpdateSQLLoginName(string UserOrLogin, IDbTransaction Transaction)
        {
            var tmp = string.Format("EXEC sp_addlogin N'{0}'", UserOrLogin.Replace(@"'", @"''"));
            var retValue = this.DataSource.ExecuteNonQuery(tmp, Transaction);
        }

        private bool RepositoryExists(RepositoryEntity repository, IDbTransaction transaction)
        {
            // A null repository counts as not existing, so SaveRepositoryInternal would go to the
            // insert path.
            if (repository == null)
            {
                return false;
            }

            var prmList = new[]
            {
                this.DataSource.CreateParameter("iRepositoryID", repository.ID)
            };

            return this.DataSource.ExecuteScalar<bool>("", transaction, prmList);
        }

        private bool RepositoryNameExists(RepositoryEntity repository, IDbTransaction transaction)
        {
            // Sends both the id and the name so the check can tell the repository itself apart
            // from another one with the same name; a null repository returns false.
            if (repository == null)
            {
                return false;
            }

            var prmList = new[]
            {
                this.DataSource.CreateParameter("iRepositoryID", repository.ID),
                this.DataSource.CreateParameter("sName", repository.Name)
            };

            return this.DataSource.ExecuteScalar<bool>("", transaction, prmList);
        }

        private bool UserSecurityExists(RoleEntity role, IDbTransaction transaction)
        {
            var prmList = new[]
            {
                this.DataSource.CreateParameter("iUserSecurityID", role.UserSecurity.ID)
            };

            return Convert.ToBoolean(this.DataSource.ExecuteScalar("", transaction, prmList));
        }

        private SaveInfoItem SaveSubscriptionInternal(IDbTransaction transaction, SubscriptionEntity subscription)
        {
            // The result starts as Success with the caller's SaveMode; later changes to the
            // subscription's mode are not copied into it.
            var result = new SaveInfoItem
            {
                ID = subscription.ID,
                SaveMode = subscription.SaveMode,
                Result = SaveResult.Success
            };

            // Add and Update are re-decided from the database:
            // PR_USER_EVENT_SELECT_MARKED_BEFORE_INSERT returning 1 turns the save into an Update,
            // anything else, including null, into an Add.
            if (subscription.SaveMode == SaveMode.Add || subscription.SaveMode == SaveMode.Update)
            {
                var markDeleted = this.DataSource.ExecuteScalar<int?>("PR_USER_EVENT_SELECT_MARKED_BEFORE_INSERT", this.DataSource.CreateParameter("iID", subscription.ID));
                subscription.SaveMode = (markDeleted.HasValue && markDeleted.Value == 1) ? SaveMode.Update : SaveMode.Add;
            }

            var filters = new SubscriptionEntityFilter { GroupNames = subscription.GroupNames };
            // The filter is rebuilt from GroupNames as XML; a serialised filter containing the
            // empty "<DataView />" element is stored as null instead.
            subscription.Filter = filters.ToXml();

            if (subscription.Filter.Contains("<DataView />"))
            {
                subscription.Filter = null;
            }

            try
            {
                switch (subscription.SaveMode)
                {
                    case SaveMode.Add:
                        {
                        var prmList = new List<IDbDataParameter>(new[]
                        {
	                        this.DataSource.CreateParameter("iID", subscription.ID),
	                        this.DataSource.CreateParameter("sEventSubscriptionType", subscription.EventSubscriptionType.ToString()),
	                        this.DataSource.CreateParameter("iUserID", subscription.UserID),
	                        this.DataSource.CreateParameter("bIsActive", subscription.IsActive),
	                        this.DataSource.CreateParameter("bIsAdd", subscription.IsAdd),
	                        this.DataSource.CreateParameter("bIsEdit", subscription.IsEdit),
	                        this.DataSource.CreateParameter("bIsDelete", subscription.IsDelete),
	                        this.DataSource.CreateParameter("sFilter", subscription.Filter),
	                        this.DataSource.CreateParameter("iFilterID", subscription.FilterID)
                        });
                        int retValue = this.DataSource.ExecuteNonQuery("PR_USER_EVENT_INSERT", prmList.ToArray());
                    }
                        break;
                    case SaveMode.Update:
                        {
                        var prmList = new List<IDbDataParameter>(new[]
                        {
                            this.DataSource.CreateParameter("iID", subscription.ID),
                            this.DataSource.CreateParameter("bIsActive", subscription.IsActive),
                            this.DataSource.CreateParameter("bIsAdd", subscription.IsAdd),
                            this.DataSource.CreateParameter("bIsEdit", subscription.IsEdit),
                            this.DataSource.CreateParameter("bIsDelete", subscription.IsDelete),
                            this.DataSource.CreateParameter("sFilter", subscription.Filter),
                            this.DataSource.CreateParameter("iFilterID", subscription.FilterID)
                        });
                    int innerRetValut = this.DataSource.ExecuteNonQuery("PR_USER_EVENT_UPDATE", prmList.ToArray());
                    }
                        break;
                    case SaveMode.Delete:
                    {
                        int innerRetValut = this.DataSource.ExecuteNonQuery("PR_USER_EVENT_DELETE", this.DataSource.CreateParameter("iID", subscription.ID));
                    }
                        break;
                }

                return result;
            }
            catch (Exception ex)
            {
                // Errors are logged and returned as a Failure item rather than thrown, so
                // SaveSubscriptions keeps going.
                LogManager.LogError(ex);
                result.Result = SaveResult.Failure;
                return result;
            }
        }

        private SaveDataRowResult SaveUserInternalV4(UserEntity user, bool loginExists, string password, IDbTransaction dbTransaction, Guid[] userGroupInfos)
        {
            // Writes account, security, profile and database permissions, replaces group
            // memberships, and for a newly inserted Undefined user stores the password, all in the
            // caller's transaction, which this method commits itself.
            bool inserted = this.UpsertUserAccount(user, dbTransaction);
            this.UpsertUserSecurity(user, dbTransaction);
            this.UpsertUserProfile(user, dbTransaction);
            this.SetPublicGetUserProfile(user, dbTransaction);

            bool returnResult = this.SaveUserInfoGroups(user, userGroupInfos, dbTransaction);

            if (inserted && user.UserSecurity.ServerUserType == ServerUserType.Undefined)
            {
                this.SavePassword(user, password, dbTransaction);
            }

            dbTransaction.Commit();

            // Server-level login work in SetUserPassword runs after the commit, on its own master
            // connection.
            this.SetUserPassword(user);

            // When a password was supplied but the login already existed and the user is not
            // Undefined, the user is told the password was not applied.
            if (!string.IsNullOrEmpty(password) && loginExists)
            {
                if (user.UserSecurity.ServerUserType != ServerUserType.Undefined)
                {
                    UIService.ShowMessage(MsgResources.ThePasswordCantBeSetBecauseLoginAlreadyExistsButCreated);
                }
            }

            if (inserted)
            {
                return SaveDataRowResult.Insert;
            }

            return SaveDataRowResult.Update;
        }

        private void SetUserPassword(UserEntity user)
        {
            // Skips users without a server login to configure: identity-management and Undefined
            // users, RDMS mode, empty names, and the "windows" name except on Azure.
            if (user == null)
            {
                return;
            }

            //Can contain no password
            if (user.UserSecurity.ServerUserType == ServerUserType.IdentityManagement)
            {
                return;
            }

            //Can contain no password
            if (user.UserSecurity.ServerUserType == ServerUserType.Undefined)
            {
                return;
            }

            if (this.IsRDMSMode)
            {
                return;
            }

            if (string.IsNullOrEmpty(user.UserSecurity.Name))
            {
                return;
            }

            if (user.UserSecurity.Name.ToLower() == "windows")
            {
                if (!this.IsSqlAzure)
                {
                    return;
                }
            }

            try
            {
                using (var connection = this.DataSource.CreateDbConnection(this.MasterConnectionString))
                {
                    connection.Open();

                    string query;
                    string userOrLogin = user.UserSecurity.Name;

                    if (!string.IsNullOrEmpty(userOrLogin))
                    {
                        // Only the part before the first '@' is used as the login or user name, so
                        // "user@server" becomes "user".
                        if (userOrLogin.Contains("@"))
                        {
                            userOrLogin = userOrLogin.Split('@').FirstOrDefault();
                        }
                    }

                    // Administrators get a login created first when the database user does not
                    // exist, then an extra statement on the master connection.
                    if (user.UserSecurity.IsAdministrator)
                    {
                        if (!this.SQLUserExists(userOrLogin, null, connection))
                        {
                            this.CreateSQLLogin(userOrLogin, connection);
                        }

                        query = string.Format("", user.UserSecurity.IsAdministrator ? "" : "", user.UserSecurity.Name.Replace(@"'", @"''"), user.UserSecurity.IsAdministrator ? "" : "");
                        var retValue = this.DataSource.ExecuteNonQuery(query, connection, null);
                    }

                    this.ConfigureDBSALoginOnSysAdmin(user, connection);

                    // On Azure the login is created when missing or passed to sp_addlogin
                    // otherwise; administrators are then added to the PR_DB_ADMIN role with
                    // sp_addrolemember. The method returns before the non-Azure administrator
                    // statement.
                    if (this.IsSqlAzure)
                    {
                        if (!this.SQLUserExists(userOrLogin, null, connection))
                        {
                            this.CreateSQLLogin(userOrLogin, connection);
                        }
                        else
                        {
                            this.UpdateSQLLoginName(userOrLogin, connection);
                        }

                        if (user.UserSecurity.IsAdministrator)
                        {
                            query = string.Format("", user.UserSecurity.IsAdministrator ? "" : "", StringUtils.NullToEmpty(userOrLogin).Replace(@"'", @"''"), user.UserSecurity.IsAdministrator ? "" : "");
                            var retValue = this.DataSource.ExecuteNonQuery(query, connection, null);
                        }

                        if (user.UserSecurity.IsAdministrator)
                        {
                            query = string.Format("EXEC dbo.sp_addrolemember N'{0}', N'{1}'", user.UserSecurity.IsAdministrator ? "PR_DB_ADMIN" : "PR_DB_USER", StringUtils.NullToEmpty(userOrLogin).Replace(@"'", @"''"));
                            var retValue = this.DataSource.ExecuteNonQuery(query, connection, null);
                        }
                        return;
                    }

                    if (user.UserSecurity.IsAdministrator)
                    {
                        query = string.Format("", user.UserSecurity.IsAdministrator ? "" : "", user.UserSecurity.Name.Replace(@"'", @"''"), user.UserSecurity.IsAdministrator ? "" : "");
                        this.DataSource.ExecuteNonQuery(query, connection, null);
                    }
                }
            }
            catch (Exception ex)
            {
                // All errors here are logged silently; the user record is already committed by
                // then.
                LogManager.LogSilentError(ex);
            }
        }

        private void SetPublicGetUserProfile(UserEntity user, IDbTransaction dbTransaction)
        {
            // Nothing is granted when no database user with this name exists.
            string userName = user.UserSecurity.Name;

            if (!this.SQLUserExists(userName, dbTransaction))
            {
                return;
            }

            // Order: role membership, reset of permissions, add grant, edit grant, delete grants,
            // administrator grants; each step logs and swallows its own errors so the next one
            // still runs.
            this.SetDatabaseRoleMember(user, dbTransaction);
            this.ResetUserPermissions(dbTransaction, userName);
            this.ConfigureDBUserLoginOnSysAdmin(user, dbTransaction, userName);
            this.GrantEditPermission(user, dbTransaction, userName);
            this.GrantDeletePermission(user, dbTransaction, userName);
            this.GrantAdministratorPermissions(user, dbTransaction, userName);
        }

        private SubscriptionEntity ReadSubscription(DataRow dataRow)
        {
            // A null row, or a row missing its key string field, yields null and is skipped by
            // GetSubscriptionInternal.
            if (dataRow == null)
            {
                return null;
            }

            if (string.IsNullOrEmpty(DataRowHelper.GetStringField(dataRow, "")))
            {
                return null;
            }

            var subscription = new SubscriptionEntity
            {
                ID = DataRowHelper.GetGuidField(dataRow, ""),
                IsAdd = DataRowHelper.GetBoolField(dataRow, "", false),
                IsEdit = DataRowHelper.GetBoolField(dataRow, "", false),
                IsDelete = DataRowHelper.GetBoolField(dataRow, "", false),
                FilterID = DataRowHelper.GetNullableGuidField(dataRow, ""),
                UserID = DataRowHelper.GetGuidField(dataRow, ""),
                IsActive = DataRowHelper.GetBoolField(dataRow, "", false)
            };

            string eventSubscriptionType = DataRowHelper.GetStringField(dataRow, "");

            // The event type text is parsed with StringUtils.ToEnum, falling back to the enum
            // default for unknown text; an empty value leaves the property at its initial value.
            if (!string.IsNullOrEmpty(eventSubscriptionType))
            {
                subscription.EventSubscriptionType = StringUtils.ToEnum<EventSubscriptionType>(eventSubscriptionType, default(EventSubscriptionType));
            }

            string filterXml = DataRowHelper.GetStringField(dataRow, "");

            // Filter XML is optional; when absent or unparsable the subscription is returned
            // without group names.
            if (string.IsNullOrEmpty(filterXml))
            {
                return subscription;
            }

            SubscriptionEntityFilter filter = SubscriptionEntityFilter.FromXml(filterXml);

            if (filter == null)
            {
                return subscription;
            }

            subscription.GroupNames = filter.GroupNames;
            return subscription;
        }

        private void UpdateRepository(RepositoryEntity repository, IDbTransaction transaction)
        {
            // A null repository is ignored; otherwise name, description and UTC audit fields are
            // written for the repository id inside the caller's transaction.
            if (repository == null)
            {
                return;
            }

            var prmList = new[]
            {
                this.DataSource.CreateParameter("sName", repository.Name),
                this.DataSource.CreateParameter("sDescription", repository.Description),
                this.DataSource.CreateParameter("dtUpdated", DateTime.Now.ToUniversalTime()),
                this.DataSource.CreateParameter("sUpdatedFromHost", ToDBString(SecurityManager.CurrentWindowsUserName, 0)),
                this.DataSource.CreateParameter("sUpdatedByUser", ToDBString(SecurityManager.CurrentLoggedUserName, 0)),
                this.DataSource.CreateParameter("iRepositoryID", repository.ID)
            };

            var retValue = this.DataSource.ExecuteNonQuery("", transaction, prmList);
        }

        private void SetCustomRoles(UserEntity user, IDbTransaction dbTransaction)
        {
            // Does nothing without a user, a transaction or custom security data.
            if (user == null)
            {
                return;
            }

            if (dbTransaction == null)
            {
                return;
            }

            var customData = user.UserSecurity.GetCustomSecurityObject();
            if (customData == null)
            {
                return;
            }

			// Delete existing user roles
            string query = "PR_USER_CUSTOM_ROLE_DELETE";
            // Existing custom roles are deleted first so the insert loop below fully replaces the
            // set.
            var retValue = this.DataSource.ExecuteNonQuery(query, dbTransaction, new[]
            {
                this.DataSource.CreateParameter("iUserSecurityID", user.UserSecurity.ID)
            });
            
            // Set new user roles
            query = "PR_USER_CUSTOM_ROLE_INSERT";
            // The insert command is prepared once on the transaction's connection and executed per
            // custom role, changing only the sCustomRoleID value each time.
            using (var insertCommand = this.DataSource.CreateDbCommand(query, dbTransaction.Connection))
            {
                insertCommand.Transaction = dbTransaction;

                var paraUser1 = insertCommand.Parameters.Add(this.DataSource.CreateParameter("iUserSecurityID", user.UserSecurity.ID));
                var paraUser2 = this.DataSource.CreateParameter("sCustomRoleID", System.Guid.NewGuid());
                var paraUser3 = insertCommand.Parameters.Add(paraUser2);

                this.DataSource.PrepareDbCommand(insertCommand);

                foreach (var customRole in customData.CustomRoles)
                {
                    paraUser2.Value = customRole;
                    var retValue3 = insertCommand.ExecuteNonQuery();
                }
            }

            // After the inserts, PR_USER_CUSTOM_ROLE_PURGE runs for the same user inside the same
            // transaction.
            query = "PR_USER_CUSTOM_ROLE_PURGE";
            retValue = this.DataSource.ExecuteNonQuery(query, dbTransaction, new[]
            {
                this.DataSource.CreateParameter("iUserSecurityID", user.UserSecurity.ID)
            });
        }

        private bool SaveRepositoryInternal(RepositoryEntity repository, IDbTransaction dbTransaction)
        {
            // Returns true when an existing repository was updated and false when a new one was
            // inserted; SaveRepository maps these to Update and Insert.
            if (this.RepositoryExists(repository, dbTransaction))
            {
                this.UpdateRepository(repository, dbTransaction);
                return true;
            }

            this.InsertRepository(repository, dbTransaction);
            return false;
        }

        private bool SaveUserInternal(RoleEntity role, IDbTransaction dbTransaction)
        {
            // Without profile support the single-record V4 path is used; its return value is
            // passed back unchanged.
            if (!this.IsUserProfileSupported)
            {
                return this.SaveRoleInternalV4(role, dbTransaction);
            }

            // Account and security records are upserted separately; the returned value only
            // reflects whether the security role already existed.
            if (this.UserAccountExists(role, dbTransaction))
            {
                this.UpdateUserAccount(role, dbTransaction);
            }
            else
            {
                this.InsertUserAccount(role, dbTransaction);
            }

            if (this.RoleExists(role, dbTransaction))
            {
                this.UpdateUserSecurity(role, dbTransaction);
                return true;
            }

            this.InsertUserSecurity(role, dbTransaction);
            return false;
        }

        private bool SaveRoleInternalV4(RoleEntity role, IDbTransaction dbTransaction)
        {
            // Updates when the security record exists and returns false; inserts otherwise and
            // returns true.
            if (this.UserSecurityExists(role, dbTransaction))
            {
                this.UpdateUserInfo(role, dbTransaction);
                return false;
            }

            this.InsertUserInfo(role, dbTransaction);
            return true;
        }

        /// <summary>
        /// Asks PR_DATABASE_USER_EXISTS about the name, using the transaction when given and the
        /// plain connection otherwise.
        /// </summary>
        private bool SQLUserExists(string UserName, IDbTransaction Transaction, IDbConnection Connection = null)
        {
            var prmList = new List<IDbDataParameter>(new[]
            {
                this.DataSource.CreateParameter("sName", UserName)
            });

            if (Transaction != null)
            {
                return Convert.ToBoolean(this.DataSource.ExecuteScalar("PR_DATABASE_USER_EXISTS", Transaction, prmList.ToArray()));
            }

            return Convert.ToBoolean(this.DataSource.ExecuteScalar("PR_DATABASE_USER_EXISTS", Connection, prmList.ToArray()));
        }

        /// <summary>
        /// Scalar check inside the caller's transaction, converted to a boolean.
        /// </summary>
        private bool SQLUserHasLogin(string userName, IDbTransaction transaction)
        {
            var prmList = new[]
            {
                this.DataSource.CreateParameter("sName", userName)
            };

            return Convert.ToBoolean(this.DataSource.ExecuteScalar("", transaction, prmList));
        }

        private SaveDataRowResult SaveUserOnV4 (UserEntity user, bool editMode, string password, SecuritySubDataSource.SaveUserInfoAdvancedCustomData customData, Guid[] userGroupInfos)
        {
            // Non-Azure save in one transaction: optionally creates the server login, maps it to a
            // database user, upserts the user records, sets database permissions, replaces groups,
            // stores the password for database-stored users, commits, and then configures server
            // roles.
            if (customData == null)
            {
                return SaveDataRowResult.Cancel;
            }

            bool isDev = this.IsRDMSMode;
            bool isUndefinedUser = user.UserSecurity.ServerUserType == ServerUserType.Undefined;

            // A login email already used by another user stops the save with a message, yet the
            // method returns Update.
            if (this.IsLoginEmailSupported)
            {
                if (this.IsLoginEmailAlreadyInUsed(user.UserSecurity.ID.ToString(), user.UserSecurity.LoginEmail))
                {
                    UIService.ShowMessage(MsgResources.UnableToSaveUserDuplicateLoginEmail);
                    return SaveDataRowResult.Update;
                }
            }

            using (var connection = this.DataSource.CreateDbConnection(isAzure: false))
            {
                connection.Open();

                var dbTransaction = connection.BeginTransaction();

                try
                {
                    string userName = user.UserSecurity.Name;

                    // A login is treated as existing for Undefined users, in edit mode, or when
                    // SQLLoginExists finds it; only otherwise may a new login be created.
                    bool itAlreadyExists = isUndefinedUser || editMode || this.SQLLoginExists(userName, dbTransaction);

                    if (!itAlreadyExists && customData.CreateLogin)
                    {
                        // A new password login needs a password; integrated accounts may be
                        // created without one.
                        if (string.IsNullOrEmpty(password))
                        {
                            if (!customData.IntegratedSecurity)
                            {
                                UIService.ShowValidationMessage(MsgResources.UnableToAddTheUserNoPasswordSpecified);
                                return SaveDataRowResult.Cancel;
                            }
                        }

                        this.ModifyUserLogin(userName, password, customData.IntegratedSecurity, null, dbTransaction);
                    }

                    // Users named "Windows", compared case-insensitively, are integrated accounts
                    // and skip the database user and login mapping steps.
                    bool integratedSecurity = userName.Equals("Windows", StringComparison.InvariantCultureIgnoreCase);

                    bool userExists = isUndefinedUser || integratedSecurity || this.SQLUserExists(userName, dbTransaction);

                    if (!integratedSecurity)
                    {
                        if (customData.CreateLogin)
                        {
                            if (!userExists)
                            {
                                this.CreateSQLLogin(userName, null, dbTransaction);
                            }
                            else if (!this.SQLUserHasLogin(userName, dbTransaction))
                            {
                                this.UpdateSQLLoginName(userName, dbTransaction);
                            }
                        }
                    }

                    bool result;

                    if (this.IsUserAccountSupported)
                    {
                        result = this.UpsertUserAccount(user, dbTransaction);
                        this.UpsertUserSecurity(user, dbTransaction);

                        // Custom roles are only written in RDMS mode and when user roles are
                        // supported.
                        if (isDev && this.IsUserRoleSupported)
                        {
                            this.SetCustomRoles(user, dbTransaction);
                        }
                    }
                    else
                    {
                        result = this.UpsertUserInfo(user, dbTransaction);
                    }

                    if (this.IsUserProfileSupported)
                    {
                        this.UpsertUserProfile(user, dbTransaction);
                    }

                    if (!isDev && !isUndefinedUser)
                    {
                        this.SetPublicGetUserProfile(user, dbTransaction);
                    }

                    bool returnResult = this.SaveUserInfoGroups(user, userGroupInfos, dbTransaction);

                    // The password is stored only for database-stored users, and only when the
                    // account upsert returned true.
                    if (result && isUndefinedUser)
                    {
                        this.SavePassword(user, password, dbTransaction);
                    }

                    dbTransaction.Commit();

                    // Server-level configuration runs after the commit and is skipped in RDMS mode
                    // and for Undefined users.
                    if (!isDev && !isUndefinedUser)
                    {
                        this.SetUserPassword(user);
                    }

                    // The non-short-circuit & evaluates both sides, which for two booleans gives
                    // the same result as &&.
                    if (password != null & itAlreadyExists)
                    {
                        if (customData.CreateLogin)
                        {
                            UIService.ShowMessage(MsgResources.ThePasswordCantBeSetLoginAlreadyExistsButCreated);
                        }
                    }

                    if (userExists)
                    {
                        return SaveDataRowResult.Update;
                    }

                    return SaveDataRowResult.Insert;
                }
                catch (Exception ex)
                {
                    return ProcessUnableToSaveUserInfo(dbTransaction, ex);
                }
            }
        }

        private SaveDataRowResult SaveUserOnV5(UserEntity user, bool editMode, string password, SecuritySubDataSource.SaveUserInfoAdvancedCustomData customData, Guid[] userGroupInfos)
        {
            // Azure save in separate steps, each on its own connection: check and create the
            // server login on master, check and create the database user, then save records
            // through SaveUserInternalV4. Earlier steps are not undone if a later step fails.
            if (customData == null)
            {
                return SaveDataRowResult.Cancel;
            }

            // Identity-management and Undefined users need no server login, so the master check is
            // skipped for them.
            bool isLoginHandled = user.UserSecurity.ServerUserType == ServerUserType.IdentityManagement || user.UserSecurity.ServerUserType == ServerUserType.Undefined;
            string userName = user.UserSecurity.Name;

            if (!isLoginHandled)
            {
                using (var connection = this.DataSource.CreateDbConnection(this.MasterConnectionString))
                {
                    connection.Open();

                    var dbTransaction = connection.BeginTransaction();

                    try
                    {
                        isLoginHandled = editMode || this.SQLLoginExists(userName, dbTransaction);
                        dbTransaction.Commit();
                    }
                    catch (Exception exception)
                    {
                        return ProcessUnableToSaveUserInfo(dbTransaction, exception);
                    }
                }
            }

            // A missing login is created on master as a password login, since integrated login is
            // always false here, and needs a non-empty password unless the custom data marks the
            // account as integrated.
            if(!isLoginHandled && customData.CreateLogin)
            {
                if (string.IsNullOrEmpty(password))
                {
                    if (!customData.IntegratedSecurity)
                    {
                        UIService.ShowValidationMessage(MsgResources.UnableToAddTheUserNoPasswordSpecified);
                        return SaveDataRowResult.Cancel;
                    }
                }

                using (var connection = this.DataSource.CreateDbConnection(this.MasterConnectionString))
                {
                    connection.Open();

                    try
                    {
                        this.ModifyUserLogin(userName, password, false, connection, null);
                    }
                    catch (Exception ex)
                    {
                        return ProcessUnableToSaveUserInfo(ex);
                    }
                }
            }

            bool isUser;

            using (var connection = this.DataSource.CreateDbConnection(isAzure: false))
            {
                connection.Open();

                var dbTransaction = connection.BeginTransaction();

                try
                {
                    // The database user check runs in its own short transaction on the database
                    // connection, separate from the master connection.
                    isUser = this.SQLUserExists(userName, dbTransaction);
                    dbTransaction.Commit();
                }
                catch (Exception exception)
                {
                    return ProcessUnableToSaveUserInfo(dbTransaction, exception);
                }
            }

            if (!isUser)
            {
                using (var connection = this.DataSource.CreateDbConnection(isAzure: false))
                {
                    connection.Open();

                    try
                    {
                        // With no database user, identity-management users go through
                        // CreateSQLUser, and others through CreateSQLLogin when CreateLogin is
                        // set.
                        if (user.UserSecurity.ServerUserType == ServerUserType.IdentityManagement)
                        {
                            this.CreateSQLUser(userName, connection);
                        }
                        else if(customData.CreateLogin)
                        {
                            this.CreateSQLLogin(userName, connection);
                        }
                    }
                    catch(Exception exception)
                    {
                        return ProcessUnableToSaveUserInfo(exception);
                    }
                }
            }

            using (var connection = this.DataSource.CreateDbConnection(isAzure: false))
            {
                connection.Open();

                var dbTransaction = connection.BeginTransaction();

                try
                {
                    // The final step opens a fresh transaction, which SaveUserInternalV4 commits
                    // itself; on failure the error handler receives that same transaction.
                    return SaveUserInternalV4(user, isLoginHandled, password, dbTransaction, userGroupInfos);
                }
                catch (Exception ex)
                {
                    return ProcessUnableToSaveUserInfo(dbTransaction, ex);
                }
            }
        }
    }
}
