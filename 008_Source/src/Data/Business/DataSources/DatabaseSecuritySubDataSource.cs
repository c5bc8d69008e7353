/*
 * Stores and reads users, roles, groups, repositories and per-user data in relational tables
 * through the parent database data source. Reads build a SQL string, sometimes splicing in a table
 * name or optional columns with string.Format, then turn the returned DataTable rows into
 * entities. Writes take an IDbTransaction from the caller or open their own connection and
 * transaction; the locally opened ones commit at the end, and on failure they roll back, log the
 * error and show a validation message. Schema capability flags and DatabaseVersion choose which
 * tables and columns each statement touches. The upsert helpers check for an existing row inside
 * the same transaction and then call the matching insert or update helper.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Data.SqlClient;
using Daldevel.RemoteDesktopManager.Business.Entities;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// Every query and write goes through DataSource, which must be a DatabaseConnectionDataSource
    /// parent. Most statements name tables in square brackets, and several build SqlParameter or
    /// catch SqlException directly, so the code assumes a SQL Server–style provider.
    /// </summary>
    public class DatabaseSecuritySubDataSource : SecuritySubDataSource
    {
        public DatabaseSecuritySubDataSource()
        {

        }

        /// <summary>
        /// Always reports true, so callers may encrypt content stored through this data source.
        /// </summary>
        public override bool IsContentEncryptionSupported => true;

        /// <summary>
        /// The "as" cast yields null when Parent is any other type. Nearly every member below
        /// dereferences DataSource without a null check, so a missing or mismatched parent surfaces
        /// as a NullReferenceException on first use.
        /// </summary>
        protected DatabaseConnectionDataSource DataSource => this.Parent as DatabaseConnectionDataSource;

        /// <summary>
        /// Best-effort rollback. A null transaction is a no-op, and any exception thrown by
        /// Rollback is swallowed. Callers run this inside their own catch blocks, so the original
        /// exception can still be logged and reported instead of being masked by a second failure,
        /// for example when the connection has already dropped.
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
        /// Creates the account, security and profile rows for the currently logged user in one
        /// transaction, so either all three rows exist afterwards or none do. Returns true on
        /// commit. On any exception it rolls back, logs, shows a message and returns false;
        /// SavePersonalConnections and SaveUserSettings rely on that false to stop before writing.
        /// </summary>
        public override bool CreateInternalUserInfo()
        {
            using (IDbConnection dbConnection = DataSource.CreateDbConnection())
            {
                dbConnection.Open();
                // The transaction is begun on the same connection the insert helpers will use.
                // They only receive the transaction, so their commands are assumed to run on this
                // open connection.
                IDbTransaction dbTransaction = dbConnection.BeginTransaction();
                try
                {
                    var userEntity = UserEntity.Create();
                    userEntity.UserSecurity.Name = CurrentLoggedUserName;
                    // The new user is an administrator when either flag is true. For example, a
                    // system administrator who is not a database administrator still gets
                    // IsAdministrator = true.
                    userEntity.UserSecurity.IsAdministrator = IsSystemAdministrator || IsDatabaseAdministrator;

                    // Order matters when the schema relates these tables. The account row is
                    // written first, and the profile row carries a UserID taken from the entity.
                    InsertUserAccount(userEntity, dbTransaction);
                    InsertUserSecurity(userEntity, dbTransaction);
                    InsertUserProfile(userEntity, dbTransaction);

                    // Commit happens only after all three inserts succeed. An exception in any
                    // insert jumps to the catch block before this line runs.
                    dbTransaction.Commit();

                    return true;
                }
                catch (Exception exec)
                {
                    // Rollback comes before logging and the UI message, so locks held by the
                    // failed inserts are released before the message box blocks the thread.
                    Rollback(dbTransaction);
                    LogManager.LogError(exec);
                    UIService.ShowValidationMessage(MsgResources.UnableToSaveUser + "\n\n" + exec.Message);
                }
            }

            return false;
        }

        /// <summary>
        /// Returns null, not an empty table, when the feature is unsupported, so callers must
        /// null-check. The user-to-group link rows are returned unfiltered.
        /// </summary>
        public override DataTable GetAllUserGroupInfos()
        {
            if (!IsSupported)
            {
                return null;
            }

            return DataSource.GetData("SELECT * FROM [User_GroupInfo]", (IDbDataParameter[])null);
        }

        /// <summary>
        /// Reads ConnectionOverridesHash from the current user's account row. SQLTablePrefix is
        /// spliced into every table reference, so with a prefix "x" the query reads [xUserAccount].
        /// It returns null when there is no current user. If the query throws for any reason, such
        /// as an older schema without the column, it falls back to the base implementation instead
        /// of propagating the error.
        /// </summary>
        public override string GetConnectionOverridesHash()
        {
            var user = GetUser();
            if (user == null)
            {
                return null;
            }

            try
            {
                // FormatInvariant fills all three {0} slots with the same prefix. An empty prefix
                // leaves the plain [UserAccount] name.
                var query = "SELECT [{0}UserAccount].[ConnectionOverridesHash] FROM [{0}UserAccount] WHERE [{0}UserAccount].[ID] = @UserID".FormatInvariant(DataSource.SQLTablePrefix);
                return DataSource.ExecuteScalar<string>(query, DataSource.CreateParameter("UserID", user.UserAccount.ID));
            }
            catch
            {
                return base.GetConnectionOverridesHash();
            }
        }

        /// <summary>
        /// Like GetAllUserGroupInfos, this returns null when unsupported and otherwise every
        /// GroupInfo row.
        /// </summary>
        public override DataTable GetGroupInfos()
        {
            if (!IsSupported)
            {
                return null;
            }

            return DataSource.GetData("SELECT * FROM [GroupInfo]", (IDbDataParameter[])null);
        }

        /// <summary>
        /// Returns only the groups that the given user is linked to through User_GroupInfo. The
        /// subquery matches on UserIDInfoID, so a user with no links produces an empty table, not
        /// null.
        /// </summary>
        public override DataTable GetGroupInfos(Guid userInfoId)
        {
            if (!IsSupported)
            {
                return null;
            }
            return DataSource.GetData("SELECT * FROM [GroupInfo] WHERE [GroupInfo].[ID] IN (SELECT [User_GroupInfo].[GroupInfoID] FROM [User_GroupInfo] WHERE [User_GroupInfo].[UserIDInfoID] = @UserID)", DataSource.CreateParameter("UserID", userInfoId));
        }

        /// <summary>
        /// Reads the cache ID that SavePersonalConnectionsToDb regenerates on every successful
        /// save, from UserAccount or UserInfo depending on the schema. When SecurityManager has no
        /// UserInfoID, the parameter value is null, so no row should match. Any exception is logged
        /// silently and turns into a null result.
        /// </summary>
        public override string GetPrivateConnectionCacheID()
        {
            try
            {
                string query = "SELECT {0}.PrivateConnectionCacheID FROM {0} WHERE {0}.ID=@UserID";
                // The table name is chosen by the schema flag and spliced in three times. This is
                // a fixed literal, not user input.
                query = string.Format(query, IsUserAccountSupported ? "[UserAccount]" : "[UserInfo]");
                // The GUID is passed as its string form, and null stands in when there is no
                // current user.
                var param = DataSource.CreateParameter("UserID", SecurityManager.UserInfoID.HasValue ? (object)SecurityManager.UserInfoID.ToString() : null);
                return DataSource.ExecuteScalar<string>(query, param);
            }
            catch (Exception ex)
            {
                LogManager.LogSilentErrorWithoutErrorHandling(ex);
                return null;
            }
        }

        /// <summary>
        /// Reads the stored personal connections XML for the current user, using the same table
        /// choice and parameter rules as GetPrivateConnectionCacheID. Errors are logged silently
        /// and return null, so callers cannot tell "none stored" from "read failed".
        /// </summary>
        public override string GetPrivateConnections()
        {
            try
            {
                var query = "SELECT {0}.PrivateConnectionsXml FROM {0} WHERE {0}.ID=@UserID";
                query = string.Format(query, IsUserAccountSupported ? "[UserAccount]" : "[UserInfo]");
                var param = DataSource.CreateParameter("UserID", SecurityManager.UserInfoID.HasValue ? (object)SecurityManager.UserInfoID.ToString() : null);

                return DataSource.ExecuteScalar<string>(query, param) ;
            }
            catch (Exception ex)
            {
                LogManager.LogSilentErrorWithoutErrorHandling(ex);
                return null;
            }
        }

        /// <summary>
        /// Repository listing depends on the schema version. Below 318 it goes to the legacy path,
        /// which appends a made-up default entry on request. From 318 upward the list read from the
        /// table is filtered instead, dropping any entry whose ID equals DefaultRepositoryID unless
        /// includeDefault is true.
        /// </summary>
        public override RepositoryEntity[] GetRepositories(bool includeDefault = false)
        {
            if (DataSource.DatabaseVersion < 318)
            {
                return GetRepositoriesLegacy(includeDefault);
            }

            // Passing null binds to the private GetRepositories(string) overload, because null
            // cannot convert to bool. It therefore returns every repository row, ordered by
            // ForcedPosition.
            var list = GetRepositories(null);
            if (!includeDefault)
            {
                return list.Where(x => x.ID != ConnectionDefinitionManager.DefaultRepositoryID).ToArray();
            }

            return list;
        }

        /// <summary>
        /// With includeDefault false, the rows are returned as read. With it true, a synthetic
        /// default repository is appended at the end of the array, with minimum dates and empty
        /// user names.
        /// </summary>
        public RepositoryEntity[] GetRepositoriesLegacy(bool includeDefault)
        {
            var list = GetRepositories(null);
            if (!includeDefault)
            {
                return list;
            }

            var lm = list.ToList();
            // This entry exists only in memory. It is never written to the Repository table.
            lm.Add(new RepositoryEntity()
            {
                ID = ConnectionDefinitionManager.DefaultRepositoryID,
                Name = UIResources.lblDefault,
                CreationDate = DateTime.MinValue,
                ModifiedDate = DateTime.MinValue,
                ModifiedLoggedUserName = string.Empty,
                ModifiedUserName = string.Empty
            });
            return lm.ToArray();
        }

        /// <summary>
        /// Returns null for a null or empty ID and for no match. The private overload filters by ID
        /// only when the string parses as a GUID.
        /// </summary>
        public override RepositoryEntity GetRepository(string repositoryID)
        {
            if (string.IsNullOrEmpty(repositoryID))
            {
                return null;
            }

            var list = GetRepositories(repositoryID);
            if (list.IsNullOrEmpty())
            {
                return null;
            }
            else
            {
                // At most one row is expected when the ID filter applies. Otherwise this is the
                // first row in ForcedPosition order.
                return list.FirstOrDefault();
            }
        }

        /// <summary>
        /// Roles share the user tables and differ only by the UserType filter passed to GetUsers.
        /// </summary>
        public override RoleEntity[] GetRoles()
        {
            return GetUsers<RoleEntity>((int)UserType.Role);
        }

        /// <summary>
        /// Loads SecurityKeyXml for the user from UserSecurity, deserializes it and returns its
        /// TwoFactorInfo. Returns null when the column is empty or null, and also when the query or
        /// deserialization throws. Those failures are logged only at debug level.
        /// </summary>
        public override Business.TwoFactorInfo GetTwoFactorInfo(Guid userInfoID)
        {
            try
            {
                var param = DataSource.CreateParameter("UserInfoID", userInfoID);
                var securityKeyXml = DataSource.ExecuteScalar<string>("SELECT SecurityKeyXml FROM [UserSecurity] WHERE [UserSecurity].ID = @UserInfoID", param);
                if (string.IsNullOrEmpty(securityKeyXml))
                {
                    return null;
                }

                // The second argument, false, is passed through to SerializationManager unchanged.
                var securityKeyInfo = Managers.SerializationManager.LoadObjectFromString<Business.Info.SecurityKeyInfo>(securityKeyXml, false);
                return securityKeyInfo.TwoFactorInfo;
            }
            catch (Exception ex)
            {
                LogManager.LogDebug(ex);
                return null;
            }
        }

        /// <summary>
        /// The SQL already filters by ID. The FirstOrDefault predicate checks the ID again and
        /// returns null when no row matches.
        /// </summary>
        public override UserEntity GetUser(Guid userId)
        {
            return GetUsers<UserEntity>((int)UserType.User, userId).FirstOrDefault(x => x.UserSecurity.ID == userId);
        }

        /// <summary>
        /// Returns only the group IDs linked to the user. Unlike the DataTable getters, this
        /// returns an empty array rather than null when unsupported.
        /// </summary>
        public override Guid[] GetUserGroupInfos(Guid userInfoId)
        {
            if (!IsSupported)
            {
                return new Guid[0];
            }
            var param = DataSource.CreateParameter("UserIDInfoID", userInfoId);
            var dataTable = DataSource.GetData("SELECT * FROM [User_GroupInfo] WHERE [User_GroupInfo].[UserIDInfoID] = @UserIDInfoID", param);

            var list = new List<Guid>();
            foreach (DataRow row in dataTable.Rows)
            {
                // ToGuid converts each link row's GroupInfoID. One row yields one entry, and no
                // de-duplication is done.
                list.Add(row["GroupInfoID"].ToGuid());
            }

            return list.ToArray();
        }

        public override UserEntity[] GetUsers()
        {
            return GetUsers<UserEntity>((int)UserType.User);
        }

        /// <summary>
        /// Reads the V_RDM_LOCKEDUSERS view and returns its UserID column as strings. The
        /// feature-support check used by other getters is not applied here.
        /// </summary>
        public override string[] GetUsersLocked()
        {
            var dataTable = DataSource.GetData("SELECT * FROM V_RDM_LOCKEDUSERS", (IDbDataParameter[])null);

            var list = new List<string>();
            foreach (DataRow dataRow in dataTable.Rows)
            {
                list.Add(dataRow["UserID"].ToString());
            }

            return list.ToArray();
        }

        /// <summary>
        /// Writes the personal connections XML for the current user. If SecurityManager has no user
        /// ID yet, it first creates the user records and reloads security, because the update below
        /// is keyed on SecurityManager.UserInfoID. Returns false only when that creation fails. A
        /// failure inside SavePersonalConnectionsToDb is reported there and does not change the
        /// returned true.
        /// </summary>
        public override bool SavePersonalConnections(string content)
        {
            if (!SecurityManager.UserInfoID.HasValue)
            {
                if (!CreateInternalUserInfo())
                {
                    return false;
                }
                // The reload follows the commit in CreateInternalUserInfo, so it reads the rows
                // that were just inserted.
                SecurityManager.LoadSecurity(DataSource);
            }

            SavePersonalConnectionsToDb(content);
            return true;
        }

        /// <summary>
        /// Same create-then-reload guard as SavePersonalConnections, followed by writing the
        /// protected custom security XML. There is no return value, and failures are shown to the
        /// user by the called methods.
        /// </summary>
        public override void SaveUserSettings()
        {
            if (!SecurityManager.UserInfoID.HasValue)
            {
                if (!CreateInternalUserInfo())
                {
                    return;
                }
                SecurityManager.LoadSecurity(DataSource);
            }

            SaveUserSettingsToDb();
        }

        /// <summary>
        /// Only Active Directory is listed. UpdateUserSecurity writes ServerUserType only when the
        /// user's value appears in the list returned by the data source's security object.
        /// </summary>
        public override ServerUserType[] SupportedServerUserTypes()
        {
            return new ServerUserType[] { ServerUserType.AD };
        }

        /// <summary>
        /// Updates the account row matched by user.UserAccount.ID, refreshing the modification
        /// stamp with the current UTC time and the current Windows and logged user names. The
        /// UserMustChangePasswordAtNextLogon column is included only when the schema supports it.
        /// The two branches must keep parameter names in step with their SQL text.
        /// </summary>
        public virtual void UpdateUserAccount(UserEntity user, IDbTransaction dbTransaction)
        {
            string query;
            IDbDataParameter[] parameters;

            if (IsUserMustChangePasswordAtNextLogonSupported)
            {
                query = @"UPDATE [UserAccount]
                          SET [UserAccount].[FullName] = @FullName,
                              [UserAccount].[IsTemplate] = @IsTemplate,
                              [UserAccount].[Email] = @Email,
                              [UserAccount].[SettingsXml] = @SettingsXml,
                              [UserAccount].[ModifiedDate] = @ModifiedDate,
                              [UserAccount].[ModifiedWindowsUsername] = @ModifiedWindowsUsername,
                              [UserAccount].[ModifiedLoggedUserName] = @ModifiedLoggedUserName,
                              [UserAccount].[UserMustChangePasswordAtNextLogon] = @UserMustChangePasswordAtNextLogon
                          WHERE [UserAccount].[ID] = @ID";
                parameters = new[] {
                                    DataSource.CreateParameter("FullName", GetFullName(user)),
                                    DataSource.CreateParameter("IsTemplate", user.UserAccount.IsTemplate),
                                    DataSource.CreateParameter("Email", user.UserAccount.Email),
                                    DataSource.CreateParameter("SettingsXml", user.GetMetaData().ToXml()),
                                    DataSource.CreateParameter("ModifiedDate", DateTime.Now.ToUniversalTime()),
                                    DataSource.CreateParameter("ModifiedWindowsUsername", SubDataSource.ToDBString(SecurityManager.CurrentWindowsUserName)),
                                    DataSource.CreateParameter("ModifiedLoggedUserName", SubDataSource.ToDBString(SecurityManager.CurrentLoggedUserName)),
                                    DataSource.CreateParameter("UserMustChangePasswordAtNextLogon", user.UserAccount.UserMustChangePasswordAtNextLogon),
                                    DataSource.CreateParameter("ID", user.UserAccount.ID)
                                };
            }
            else
            {
                query = @"UPDATE [UserAccount]
                          SET [UserAccount].[FullName] = @FullName,
                              [UserAccount].[IsTemplate] = @IsTemplate,
                              [UserAccount].[Email] = @Email,
                              [UserAccount].[SettingsXml] = @SettingsXml,
                              [UserAccount].[ModifiedDate] = @ModifiedDate,
                              [UserAccount].[ModifiedWindowsUsername] = @ModifiedWindowsUsername,
                              [UserAccount].[ModifiedLoggedUserName] = @ModifiedLoggedUserName
                          WHERE [UserAccount].[ID] = @ID";
                parameters = new[] {
                                    DataSource.CreateParameter("FullName", GetFullName(user)),
                                    DataSource.CreateParameter("IsTemplate", user.UserAccount.IsTemplate),
                                    DataSource.CreateParameter("Email", user.UserAccount.Email),
                                    DataSource.CreateParameter("SettingsXml", user.GetMetaData().ToXml()),
                                    DataSource.CreateParameter("ModifiedDate", DateTime.Now.ToUniversalTime()),
                                    DataSource.CreateParameter("ModifiedWindowsUsername", SubDataSource.ToDBString(SecurityManager.CurrentWindowsUserName)),
                                    DataSource.CreateParameter("ModifiedLoggedUserName", SubDataSource.ToDBString(SecurityManager.CurrentLoggedUserName)),
                                    DataSource.CreateParameter("ID", user.UserAccount.ID)
                                };
            }

            // The affected-row count is not checked, so an ID with no matching row completes
            // without error.
            var result = DataSource.ExecuteNonQuery(query, dbTransaction, parameters);
        }

        /// <summary>
        /// Builds the display name stored in FullName. Roles keep their account FullName. For
        /// users, FirstName "Ada" with LastName "Byron" gives "Ada Byron". An empty FirstName gives
        /// just "Byron". An empty LastName gives just "Ada". When both are empty, the LastName
        /// value is returned as is, which may be null or empty.
        /// </summary>
        protected static string GetFullName(UserEntity user)
        {
            if (user.UserSecurity.UserType == (int)UserType.Role)
            {
                return user.UserAccount.FullName;
            }

            var fullName = user.UserProfile.FirstName;
            if (string.IsNullOrEmpty(fullName))
            {
                fullName = user.UserProfile.LastName;
            }
            else if (!string.IsNullOrEmpty(user.UserProfile.LastName))
            {
                fullName = $"{fullName} {user.UserProfile.LastName}";
            }
            return fullName;
        }

        /// <summary>
        /// Shared failure path for repository saves. It rolls back the given transaction, logs,
        /// shows the database save error message followed by the exception text, and returns Failed
        /// so the caller can stop.
        /// </summary>
        protected static SaveDataRowResult ProcessUnableToSaveRepository(IDbTransaction dbTransaction, Exception e)
        {
            DatabaseConnectionDataSource.Rollback(dbTransaction);
            LogManager.LogError(e);
            UIService.ShowValidationMessage(MsgResources.UnableToSaveTheUserInTheDatabaseCrLfCrLf + e.Message);
            return SaveDataRowResult.Failed;
        }

        protected static SaveDataRowResult ProcessUnableToSaveUserInfo(Exception e)
        {
            return ProcessUnableToSaveUserInfo(null, e);
        }

        /// <summary>
        /// Shared failure path for user saves. It always rolls back first. A unique-index violation
        /// on the IX_UserInfo_Email index is reported as a duplicate login email and returns
        /// DuplicateEntry without logging. Every other error is logged and returns Failed with a
        /// message picked from the exception text.
        /// </summary>
        protected static SaveDataRowResult ProcessUnableToSaveUserInfo(IDbTransaction dbTransaction, Exception e)
        {
            // This is called with a null transaction by the one-argument overload; the rollback
            // helper is expected to accept that.
            DatabaseConnectionDataSource.Rollback(dbTransaction);

            // Only a SqlException can be classified as a duplicate. Other exception types go
            // straight to the generic path.
            var sqlException = e as SqlException;
            if (sqlException != null)
            {
                if (sqlException.Number == 2601) // SqlException for duplicate entry, already check by the code, but should never occurs.
                {
                    // The index name is matched inside the message text, so renaming that index in
                    // the schema would send duplicates to the generic Failed path.
                    if (sqlException.Message.Contains("IX_UserInfo_Email"))
                    {
                        UIService.ShowValidationMessage(MsgResources.UnableToSaveUserDuplicateLoginEmail);
                        return SaveDataRowResult.DuplicateEntry;
                    }
                }
            }

            LogManager.LogError(e);
            string messageResult;
            // Both checks are substring matches on the provider's message. Only the combination
            // that also mentions "ORDER BY list" gets the MySQL-specific text, formatted with the
            // application name. Every other case uses the generic message.
            if (e.Message.Contains("SQL server does not have this feature"))
            {
                if (e.Message.Contains("ORDER BY list"))
                {
                    messageResult = String.Format(MsgResources.MySQLUnableToSaveTheUserInTheDatabase, ApplicationService.ApplicationName);
                }
                else
                {
                    messageResult = MsgResources.UnableToSaveTheUserInTheDatabaseCrLfCrLf;
                }
            }
            else
            {
                messageResult = MsgResources.UnableToSaveTheUserInTheDatabaseCrLfCrLf;
            }
            // The raw exception message is always appended after the chosen prefix.
            UIService.ShowValidationMessage(messageResult + e.Message);
            return SaveDataRowResult.Failed;
        }

        /// <summary>
        /// Inserts a group row. On schemas with user accounts it writes the group's own ID plus a
        /// modification stamp and a MetaData XML built from a GroupInfoEntity copy of the row.
        /// Otherwise only ID, name and description are written.
        /// </summary>
        protected void AddGroupInfo(GroupInfoRow groupInfo, IDbTransaction dbTransaction)
        {
            string query;
            IDbDataParameter[] parameters;
            // groupInfoEntity exists only to produce the MetaData XML from the same name,
            // description and ID that go into the plain columns.
            if (IsUserAccountSupported)
            {
                var groupInfoEntity = new GroupInfoEntity();
                groupInfoEntity.Name = groupInfo.Name;
                groupInfoEntity.Description = groupInfo.Description;
                groupInfoEntity.ID = groupInfo.ID;
                query = @"INSERT INTO [GroupInfo] (ID, Name, Description, ModifiedDate, ModifiedWindowsUsername, ModifiedLoggedUserName, MetaData) VALUES (@ID, @Name, @Description, @ModifiedDate, @ModifiedWindowsUsername, @ModifiedLoggedUserName, @MetaData)";

                parameters = new[] {
                                    DataSource.CreateParameter("ID", groupInfo.ID),
                                    DataSource.CreateParameter("Name", groupInfo.Name),
                                    DataSource.CreateParameter("Description", groupInfo.Description),
                                    DataSource.CreateParameter("ModifiedDate", DateTime.Now.ToUniversalTime()),
                                    DataSource.CreateParameter("ModifiedWindowsUsername", SubDataSource.ToDBString(SecurityManager.CurrentWindowsUserName)),
                                    DataSource.CreateParameter("ModifiedLoggedUserName", SubDataSource.ToDBString(SecurityManager.CurrentLoggedUserName)),
                                    DataSource.CreateParameter("MetaData", groupInfoEntity.ToXml())
                                };

            }
            else
            {
                query = @"INSERT INTO [GroupInfo] (ID, Name, Description) VALUES (@ID, @Name, @Description)";

                parameters = new[] {
                                    DataSource.CreateParameter("ID", Guid.NewGuid()),
                                    DataSource.CreateParameter("Name", groupInfo.Name),
                                    DataSource.CreateParameter("Description", groupInfo.Description)
                                };
            }

            var result = DataSource.ExecuteNonQuery(query, dbTransaction, parameters);
        }

        /// <summary>
        /// Adds one User_GroupInfo link row per element, each with a fresh link ID. A null or empty
        /// array writes nothing. Repeated group IDs in the array are inserted as separate rows.
        /// Each insert runs in the caller's transaction, so a failure partway rolls back with the
        /// rest.
        /// </summary>
        protected void AddUserGroupInfos(Guid userInfoID, Guid[] userGroupInfos, IDbTransaction dbTransaction)
        {
            if (userGroupInfos.IsNullOrEmpty())
            {
                return;
            }

            foreach (var groupId in userGroupInfos)
            {
                var parameters = new[] {
                                    DataSource.CreateParameter("ID", Guid.NewGuid()),
                                    DataSource.CreateParameter("UserIDInfoID", userInfoID),
                                    DataSource.CreateParameter("GroupInfoID", groupId)
                                };

                DataSource.ExecuteNonQuery("INSERT INTO [User_GroupInfo] (ID, UserIDInfoID, GroupInfoID) VALUES (@ID, @UserIDInfoID, @GroupInfoID)", dbTransaction, parameters);
            }
        }

        protected virtual T[] GetUsers<T>(int userType, Guid? userId = null) where T : UserEntity
        {
            if (!IsSupported)
            {
                return null;
            }

            string sql = GetUsersSQL(userId);
            var list = new List<T>();
            // A dedicated connection is opened and passed to GetData, and the using block closes
            // it once all rows are read.
            using (IDbConnection dbConnection = DataSource.CreateDbConnection())
            {
                dbConnection.Open();
                var parameters = new List<IDbDataParameter>();
                parameters.Add(DataSource.CreateParameter("@UserType", userType));

                if (userId.HasValue)
                {
                    parameters.Add(DataSource.CreateParameter("@UserID", userId.Value));
                }

                var table = DataSource.GetData(sql, parameters.ToArray(), dbConnection);

                foreach (DataRow row in table.Rows)
                {
                    var userSecurity = UserSecurityEntity.ToEntity(row);
                    var userAccount = UserAccountEntity.ToEntity(row);
                    // Without profile support, each user gets an empty profile whose ID copies the
                    // security ID, so code reading user.UserProfile does not meet null.
                    var userProfile = IsUserProfileSupported ? UserProfileEntity.ToEntity(row) : new UserProfileEntity() { ID = userSecurity.ID };
                    // T must have a public constructor taking account, security and profile in
                    // this order; otherwise Activator throws at runtime. UserEntity and RoleEntity
                    // are both created this way.
                    var user = (T)Activator.CreateInstance(typeof(T), userAccount, userSecurity, userProfile);
                    list.Add(user);
                }
            }

            return list.ToArray();
        }

        protected virtual string GetUsersSQL(Guid? userId = null)
        {
            var sql = @"SELECT UserSecurity.*,UserAccount.*,UserProfile.* FROM [UserAccount] INNER JOIN [UserSecurity] ON [UserAccount].ID = [UserSecurity].ID INNER JOIN [UserProfile] ON [UserAccount].ID = [UserProfile].UserID WHERE (@UserType IS NULL OR [UserSecurity].UserType = @UserType)";

            // UserID filter
            sql += !userId.HasValue ? string.Empty : @" AND ([UserSecurity].ID = @UserID)";
            return sql;
        }

        /// <summary>
        /// Looks a group up by name, not by ID. The 1/0 result from CASE is converted to bool, so
        /// any match, including a second group with the same name, returns true.
        /// </summary>
        protected virtual bool GroupInfoExists(string groupName, IDbTransaction dbTransaction)
        {
            var parameters = new[] { DataSource.CreateParameter("Name", groupName) };
            return Convert.ToBoolean(DataSource.ExecuteScalar("SELECT CASE WHEN EXISTS (SELECT NULL FROM GroupInfo WHERE Name=@Name) THEN 1 ELSE 0 END", dbTransaction, parameters));
        }

        /// <summary>
        /// Inserts the account row with creation and modification stamps both set from the current
        /// time and current user names. The two time values come from separate DateTime.Now calls,
        /// so they can differ by a few ticks. The SQL text and parameter list in each branch must
        /// list the same columns.
        /// </summary>
        protected virtual void InsertUserAccount(UserEntity user, IDbTransaction dbTransaction)
        {
            string query;
            IDbDataParameter[] parameters;
            // The password-change flag is written only when the schema has the column. Otherwise
            // the insert omits it.
            if (IsUserMustChangePasswordAtNextLogonSupported)
            {
                query = @"INSERT INTO [UserAccount] (ID, FullName, IsTemplate, Email, SettingsXml, CreationDate, CreationWindowsUsername, CreationLoggedUserName, ModifiedDate, ModifiedWindowsUsername, ModifiedLoggedUserName, UserMustChangePasswordAtNextLogon) VALUES (@ID, @FullName, @IsTemplate, @Email, @SettingsXml, @CreationDate, @CreationWindowsUsername, @CreationLoggedUserName, @ModifiedDate, @ModifiedWindowsUsername, @ModifiedLoggedUserName, @UserMustChangePasswordAtNextLogon)";

                parameters = new[] {
                                   DataSource.CreateParameter("@ID", user.UserAccount.ID),
                                   DataSource.CreateParameter("@FullName", GetFullName(user)),
                                   DataSource.CreateParameter("@IsTemplate", user.UserAccount.IsTemplate),
                                   DataSource.CreateParameter("@Email", user.UserAccount.Email),
                                   DataSource.CreateParameter("@SettingsXml", user.GetMetaData().ToXml()),
                                   DataSource.CreateParameter("@CreationDate", DateTime.Now.ToUniversalTime()),
                                   DataSource.CreateParameter("@CreationWindowsUsername", SubDataSource.ToDBString(SecurityManager.CurrentWindowsUserName)),
                                   DataSource.CreateParameter("@CreationLoggedUserName", SubDataSource.ToDBString(SecurityManager.CurrentLoggedUserName)),
                                   DataSource.CreateParameter("@ModifiedDate", DateTime.Now.ToUniversalTime()),
                                   DataSource.CreateParameter("@ModifiedWindowsUsername", SubDataSource.ToDBString(SecurityManager.CurrentWindowsUserName)),
                                   DataSource.CreateParameter("@ModifiedLoggedUserName", SubDataSource.ToDBString(SecurityManager.CurrentLoggedUserName)),
                                   DataSource.CreateParameter("@UserMustChangePasswordAtNextLogon", user.UserAccount.UserMustChangePasswordAtNextLogon)
                    };
            }
            else
            {
                query = @"INSERT INTO [UserAccount] (ID, FullName, IsTemplate, Email, SettingsXml, CreationDate, CreationWindowsUsername, CreationLoggedUserName, ModifiedDate, ModifiedWindowsUsername, ModifiedLoggedUserName) VALUES (@ID, @FullName, @IsTemplate, @Email, @SettingsXml, @CreationDate, @CreationWindowsUsername, @CreationLoggedUserName, @ModifiedDate, @ModifiedWindowsUsername, @ModifiedLoggedUserName)";

                parameters = new[] {
                                   DataSource.CreateParameter("@ID", user.UserAccount.ID),
                                   DataSource.CreateParameter("@FullName", GetFullName(user)),
                                   DataSource.CreateParameter("@IsTemplate", user.UserAccount.IsTemplate),
                                   DataSource.CreateParameter("@Email", user.UserAccount.Email),
                                   DataSource.CreateParameter("@SettingsXml", user.GetMetaData().ToXml()),
                                   DataSource.CreateParameter("@CreationDate", DateTime.Now.ToUniversalTime()),
                                   DataSource.CreateParameter("@CreationWindowsUsername", SubDataSource.ToDBString(SecurityManager.CurrentWindowsUserName)),
                                   DataSource.CreateParameter("@CreationLoggedUserName", SubDataSource.ToDBString(SecurityManager.CurrentLoggedUserName)),
                                   DataSource.CreateParameter("@ModifiedDate", DateTime.Now.ToUniversalTime()),
                                   DataSource.CreateParameter("@ModifiedWindowsUsername", SubDataSource.ToDBString(SecurityManager.CurrentWindowsUserName)),
                                   DataSource.CreateParameter("@ModifiedLoggedUserName", SubDataSource.ToDBString(SecurityManager.CurrentLoggedUserName))
                    };
            }

            var result = DataSource.ExecuteNonQuery(query, dbTransaction, parameters);
        }

        /// <summary>
        /// Writes a user into the single UserInfo table with its name, flags, overrides XML,
        /// protected custom security and access flags. It is the single-table counterpart of the
        /// separate account and security inserts, and UpsertUserInfo calls it when no row with that
        /// name exists.
        /// </summary>
        protected void InsertUserInfo(UserEntity user, IDbTransaction dbTransaction)
        {
            var parameters = new[] { DataSource.CreateParameter("ID", user.UserSecurity.ID),
                                     DataSource.CreateParameter("Name", user.UserSecurity.Name),
                                     DataSource.CreateParameter("FullName", user.UserAccount.FullName),
                                     DataSource.CreateParameter("IsAdministrator", user.UserSecurity.IsAdministrator),
                                     DataSource.CreateParameter("CanAdd", user.UserSecurity.CanAdd),
                                     DataSource.CreateParameter("CanDelete", user.UserSecurity.CanDelete),
                                     DataSource.CreateParameter("CanEdit", user.UserSecurity.CanEdit),
                                     DataSource.CreateParameter("ConnectionOverridesXml", user.UserAccount.ConnectionOverrides),
                                     DataSource.CreateParameter("ProtectedCustomSecurityXml", user.UserSecurity.GetProtectCustomSecurity()),
                                     DataSource.CreateParameter("Email", user.UserAccount.Email),
                                     DataSource.CreateParameter("UserType", user.UserSecurity.UserType),
                                     DataSource.CreateParameter("HasAccessRDM", user.UserSecurity.HasAccessRDM),
                                     DataSource.CreateParameter("HasAccessPVM", user.UserSecurity.HasAccessPVM),
                                     DataSource.CreateParameter("HasAccessWeb", user.UserSecurity.HasAccessWeb),
                                     DataSource.CreateParameter("HasAccessWebLogin", user.UserSecurity.HasAccessWebLogin)
            };

            var result = DataSource.ExecuteNonQuery(@"INSERT INTO [UserInfo] ([ID], [Name], [FullName], [IsAdministrator], CanAdd, CanDelete, CanEdit, [ConnectionOverridesXml], ProtectedCustomSecurityXml, [Email], [UserType], HasAccessRDM, HasAccessPVM, HasAccessWeb, HasAccessWebLogin) VALUES (@ID, @Name, @FullName, @IsAdministrator, @CanAdd, @CanDelete, @CanEdit, @ConnectionOverridesXml, @ProtectedCustomSecurityXml, @Email, @UserType, @HasAccessRDM, @HasAccessPVM, @HasAccessWeb, @HasAccessWebLogin)", dbTransaction, parameters);
        }

        /// <summary>
        /// Inserts the profile row. Each text value is passed through ToDBString with a length
        /// argument matching the column sizes used here, for example 5 for the country code and 15
        /// for the culture. Phone-number and job-title columns are added only when the schema has
        /// them.
        /// </summary>
        protected virtual void InsertUserProfile(UserEntity user, IDbTransaction dbTransaction)
        {
            // {0} and {1} mark where optional column names and parameter names are spliced in.
            // Both must be filled before execution, because the literal braces would otherwise
            // reach the SQL.
            var query = @"INSERT INTO [UserProfile] ([ID], [UserID], [UserName], [UserFirstName], [UserLastName], [UserCompanyName], [UserPhone], [UserFax], [UserState], [UserAddress], [UserCountryCode], [UserCountryName], [GravatarEmail], [ModifiedDate], [Culture] {0} ) VALUES (@ID, @UserID, @UserName, @UserFirstName, @UserLastName, @UserCompanyName, @UserPhone, @UserFax, @UserState, @UserAddress, @UserCountryCode, @UserCountryName, @GravatarEmail, @ModifiedDate, @Culture {1} )";
            var parameters = new List<IDbDataParameter>();
            parameters.Add(DataSource.CreateParameter("ID", user.UserProfile.ID));
            parameters.Add(DataSource.CreateParameter("UserID", user.UserProfile.UserID));
            // UserName comes from the security name, not from the profile.
            parameters.Add(DataSource.CreateParameter("UserName", SubDataSource.ToDBString(user.UserSecurity.Name, 100)));
            parameters.Add(DataSource.CreateParameter("UserFirstName", SubDataSource.ToDBString(user.UserProfile.FirstName, 100)));
            parameters.Add(DataSource.CreateParameter("UserLastName", SubDataSource.ToDBString(user.UserProfile.LastName, 100)));
            parameters.Add(DataSource.CreateParameter("UserCompanyName", SubDataSource.ToDBString(user.UserProfile.CompanyName, 100)));
            parameters.Add(DataSource.CreateParameter("UserPhone", SubDataSource.ToDBString(user.UserProfile.Phone, 50)));
            parameters.Add(DataSource.CreateParameter("UserFax", SubDataSource.ToDBString(user.UserProfile.Fax, 50)));
            parameters.Add(DataSource.CreateParameter("UserState", SubDataSource.ToDBString(user.UserProfile.State, 50)));
            parameters.Add(DataSource.CreateParameter("UserAddress", SubDataSource.ToDBString(user.UserProfile.Address, 100)));
            parameters.Add(DataSource.CreateParameter("UserCountryCode", SubDataSource.ToDBString(user.UserProfile.CountryCode, 5)));
            parameters.Add(DataSource.CreateParameter("UserCountryName", SubDataSource.ToDBString(user.UserProfile.CountryName, 100)));
            parameters.Add(DataSource.CreateParameter("GravatarEmail", SubDataSource.ToDBString(user.UserProfile.GravatarEmail, 100)));
            parameters.Add(DataSource.CreateParameter("ModifiedDate", DateTime.Now.ToUniversalTime()));
            parameters.Add(DataSource.CreateParameter("Culture", SubDataSource.ToDBString(user.UserProfile.Culture, 15)));

            // This formatting step leaves fresh {0} and {1} markers after the phone columns, so
            // the job-title step that follows can still fill them. With both features on, the
            // column list ends with ", [UserWorkPhone], [UserCellPhone], [UserJobTitle],
            // [UserDepartment]".
            if (IsUserProfilePhoneNumbersSupported)
            {
                query = string.Format(query, ", [UserWorkPhone], [UserCellPhone]{0}", ", @UserWorkPhone, @UserCellPhone{1}");
                parameters.Add(DataSource.CreateParameter("UserWorkPhone", SubDataSource.ToDBString(user.UserProfile.Workphone, 50)));
                parameters.Add(DataSource.CreateParameter("UserCellPhone", SubDataSource.ToDBString(user.UserProfile.CellPhone, 50)));
            }

            if (IsUserProfileJobTitleSupported)
            {
                query = string.Format(query, ", [UserJobTitle], [UserDepartment]", ", @UserJobTitle, @UserDepartment");
                parameters.Add(DataSource.CreateParameter("UserJobTitle", SubDataSource.ToDBString(user.UserProfile.JobTitle, 200)));
                parameters.Add(DataSource.CreateParameter("UserDepartment", SubDataSource.ToDBString(user.UserProfile.Department, 200)));
            }
            else
            {
                // This also clears the markers left by the phone step. With phones on and job
                // titles off, the result ends after [UserCellPhone] and @UserCellPhone.
                query = string.Format(query, string.Empty, string.Empty);
            }

            DataSource.ExecuteNonQuery(query, dbTransaction, parameters.ToArray());
        }

        /// <summary>
        /// Inserts the security row, with a fixed column set followed by optional login email,
        /// repositories and licence type columns. parameterList and parameterValueList grow in step
        /// and are spliced into {0} and {1}, so each optional column needs both a name and a
        /// matching parameter.
        /// </summary>
        protected virtual void InsertUserSecurity(UserEntity user, IDbTransaction dbTransaction)
        {
            string query = @"INSERT INTO [UserSecurity] (
                                                 [ID], [Name], [UserType], [IsAdministrator], [IsEnabled], CanAdd, CanDelete, CanEdit, ProtectedCustomSecurityXml,
                                                  CreationDate, CreationWindowsUsername, CreationLoggedUserName,
                                                  ModifiedDate, ModifiedWindowsUsername, ModifiedLoggedUserName, 
                                                  ServerUserType , HasAccessRDM, HasAccessPVM, HasAccessWeb, HasAccessWebLogin
                                                  , UserPrincipalName {0}
                                                 )
                                            VALUES (@ID, @Name, @UserType, @IsAdministrator, @IsEnabled, @CanAdd, @CanDelete, @CanEdit, @ProtectedCustomSecurityXml,
                                                        @CreationDate, @CreationWindowsUsername, @CreationLoggedUserName,
                                                        @ModifiedDate, @ModifiedWindowsUsername, @ModifiedLoggedUserName, @ServerUserType 
                                                        , @HasAccessRDM, @HasAccessPVM, @HasAccessWeb, @HasAccessWebLogin
                                                          , @UserPrincipalName
                                                        {1} ) ";

            // The value is boxed so it passes to CreateParameter as an object.
            object serverUserType = user.UserSecurity.ServerUserType;

            var parameters = new List<IDbDataParameter>();
            parameters.AddRange(new[] { DataSource.CreateParameter("ID", user.UserSecurity.ID),
                                          DataSource.CreateParameter("Name", user.UserSecurity.Name),
                                          DataSource.CreateParameter("UserType", user.UserSecurity.UserType),
                                          DataSource.CreateParameter("IsAdministrator", user.UserSecurity.IsAdministrator),
                                          DataSource.CreateParameter("IsEnabled", user.UserSecurity.IsEnabled),
                                          DataSource.CreateParameter("CanAdd", user.UserSecurity.CanAdd),
                                          DataSource.CreateParameter("CanDelete", user.UserSecurity.CanDelete),
                                          DataSource.CreateParameter("CanEdit", user.UserSecurity.CanEdit),
                                          DataSource.CreateParameter("ProtectedCustomSecurityXml", user.UserSecurity.GetProtectCustomSecurity()),
                                          DataSource.CreateParameter("CreationDate", DateTime.Now.ToUniversalTime()),
                                          DataSource.CreateParameter("CreationWindowsUsername", SubDataSource.ToDBString(SecurityManager.CurrentWindowsUserName)),
                                          DataSource.CreateParameter("CreationLoggedUserName", SubDataSource.ToDBString(SecurityManager.CurrentLoggedUserName)),
                                          DataSource.CreateParameter("ModifiedDate", DateTime.Now.ToUniversalTime()),
                                          DataSource.CreateParameter("ModifiedWindowsUsername", SubDataSource.ToDBString(SecurityManager.CurrentWindowsUserName)),
                                          DataSource.CreateParameter("ModifiedLoggedUserName", SubDataSource.ToDBString(SecurityManager.CurrentLoggedUserName)),
                                          DataSource.CreateParameter("ServerUserType", serverUserType),
                                          DataSource.CreateParameter("HasAccessRDM", user.UserSecurity.HasAccessRDM),
                                          DataSource.CreateParameter("HasAccessPVM", user.UserSecurity.HasAccessPVM),
                                          DataSource.CreateParameter("HasAccessWeb", user.UserSecurity.HasAccessWeb),
                                          DataSource.CreateParameter("HasAccessWebLogin", user.UserSecurity.HasAccessWebLogin),
                                          DataSource.CreateParameter("UserPrincipalName", user.UserSecurity.UPN.Length == 0 ? null : user.UserSecurity.UPN),
            });

            // With only login email and repositories supported, these become ", [UserLoginEmail],
            // [Repositories]" and ", @UserLoginEmail, @Repositories".
            var parameterList = "";
            var parameterValueList = "";

            if (IsLoginEmailSupported)
            {
                string loginEmail = string.Empty;

                if (!string.IsNullOrEmpty(user.UserSecurity.LoginEmail))
                {
                    // Surrounding whitespace is trimmed. A value that is only spaces becomes empty
                    // and is then stored as DBNull.
                    loginEmail = user.UserSecurity.LoginEmail.Trim();
                }

                parameterList += ", [UserLoginEmail]";
                parameterValueList += ", @UserLoginEmail";
                // An empty login email becomes SQL NULL instead of an empty string, so several
                // users without a login email can exist under the IX_UserInfo_Email unique index
                // that ProcessUnableToSaveUserInfo watches for.
                parameters.Add(DataSource.CreateParameter("UserLoginEmail", !string.IsNullOrEmpty(loginEmail) ? (object)loginEmail : DBNull.Value));
            }

            if (IsRepositorySupported)
            {
                parameterList += ", [Repositories]";
                parameterValueList += ", @Repositories";
                parameters.Add(DataSource.CreateParameter("Repositories", user.UserSecurity.Repositories));
            }

            if (IsUserLicenceTypeModeSupported)
            {
                parameterList += ", [UserLicenceType]";
                parameterValueList += ", @UserLicenceType";
                parameters.Add(DataSource.CreateParameter("UserLicenceType", user.UserSecurity.UserLicenceType));
            }

            // Applied once, filling the placeholders with the assembled lists. When no optional
            // feature is on, both lists are empty strings.
            query = string.Format(query, parameterList, parameterValueList);

            var result = DataSource.ExecuteNonQuery(query, dbTransaction, parameters.ToArray());
        }

        protected bool IsLoginEmailAlreadyInUsed(string userId, string loginEmail)
        {
            if (string.IsNullOrEmpty(loginEmail))
            {
                return false;
            }

            var parameters = new[] {
                                DataSource.CreateParameter("UserLoginEmail", loginEmail),
                                DataSource.CreateParameter("ID", userId)
                };

            return DataSource.ExecuteScalar<bool>(@"SELECT
                                                    CASE WHEN EXISTS (SELECT NULL FROM [UserSecurity] WHERE [UserSecurity].[UserLoginEmail] = @UserLoginEmail AND [UserSecurity].[ID] <> @ID ) THEN 1 ELSE 0 END AS FOUND", parameters);
        }

        /// <summary>
        /// Checks for the role's ID in UserSecurity, the table that holds both users and roles.
        /// </summary>
        protected virtual bool RoleExists(RoleEntity role, IDbTransaction dbTransaction)
        {
            var parameters = new[] { DataSource.CreateParameter("ID", role.UserSecurity.ID) };

            return DataSource.ExecuteScalar<bool>(@"SELECT
                                                    CASE WHEN EXISTS (SELECT NULL FROM [UserSecurity] WHERE [UserSecurity].[ID] = @ID ) THEN 1 ELSE 0 END AS FOUND", dbTransaction, parameters);
        }

        /// <summary>
        /// Updates a group, and does nothing for null. With user accounts the row is matched by ID
        /// and also gets a fresh stamp and MetaData. Otherwise it is matched by OriginalName, so a
        /// rename changes Name while still finding the old row.
        /// </summary>
        protected void UpdateGroupInfo(GroupInfoRow groupInfo, IDbTransaction dbTransaction)
        {
            if (groupInfo == null)
            {
                return;
            }

            // The empty array is a placeholder; each branch replaces it with its own parameter
            // set.
            var parameters = new IDbDataParameter[] { };
            string query;

            if (IsUserAccountSupported)
            {
                var groupInfoEntity = new GroupInfoEntity();
                groupInfoEntity.Name = groupInfo.Name;
                groupInfoEntity.Description = groupInfo.Description;
                groupInfoEntity.ID = groupInfo.ID;


                query = @"UPDATE [GroupInfo] SET [Name] = @Name, [Description] = @Description, ModifiedDate = @ModifiedDate, ModifiedWindowsUsername = @ModifiedWindowsUsername, ModifiedLoggedUserName = @ModifiedLoggedUserName, MetaData = @MetaData WHERE [ID] = @ID";
                parameters = new[] {
                                  DataSource.CreateParameter("Name", groupInfo.Name),
                                  DataSource.CreateParameter("Description", groupInfo.Description),
                                  DataSource.CreateParameter("ModifiedDate", DateTime.Now.ToUniversalTime()),
                                  DataSource.CreateParameter("ModifiedWindowsUsername", SubDataSource.ToDBString(SecurityManager.CurrentWindowsUserName)),
                                  DataSource.CreateParameter("ModifiedLoggedUserName", SubDataSource.ToDBString(SecurityManager.CurrentLoggedUserName)),
                                  DataSource.CreateParameter("MetaData", groupInfoEntity.ToXml()),
                                  DataSource.CreateParameter("ID", groupInfo.ID)
                              };
            }
            else
            {
                query = @"UPDATE [GroupInfo] SET [Name] = @Name, [Description] = @Description WHERE [Name] = @OriginalName";
                parameters = new[] {
                                  DataSource.CreateParameter("Name", groupInfo.Name),
                                  DataSource.CreateParameter("Description", groupInfo.Description),
                                  DataSource.CreateParameter("OriginalName", groupInfo.OriginalName)
                              };
            }


            DataSource.ExecuteNonQuery(query, dbTransaction, parameters);

        }

        /// <summary>
        /// Updates the single-table UserInfo row by ID. Name is also overwritten, so a rename takes
        /// effect here.
        /// </summary>
        protected void UpdateUserInfo(UserEntity user, IDbTransaction dbTransaction)
        {
            var parameters = new[] { DataSource.CreateParameter("Name", user.UserSecurity.Name),
                                     DataSource.CreateParameter("FullName", user.UserAccount.FullName),
                                     DataSource.CreateParameter("IsAdministrator", user.UserSecurity.IsAdministrator),
                                     DataSource.CreateParameter("CanAdd", user.UserSecurity.CanAdd),
                                     DataSource.CreateParameter("CanDelete", user.UserSecurity.CanDelete),
                                     DataSource.CreateParameter("CanEdit", user.UserSecurity.CanEdit),
                                     DataSource.CreateParameter("IsEnabled", user.UserSecurity.IsEnabled),
                                     DataSource.CreateParameter("ProtectedCustomSecurityXml", user.UserSecurity.GetProtectCustomSecurity()),
                                     DataSource.CreateParameter("Email", user.UserAccount.Email),
                                     DataSource.CreateParameter("HasAccessRDM", user.UserSecurity.HasAccessRDM),
                                     DataSource.CreateParameter("HasAccessPVM", user.UserSecurity.HasAccessPVM),
                                     DataSource.CreateParameter("HasAccessWeb", user.UserSecurity.HasAccessWeb),
                                     DataSource.CreateParameter("HasAccessWebLogin", user.UserSecurity.HasAccessWebLogin),
                                     DataSource.CreateParameter("ID", user.UserSecurity.ID)};

            var query = @"UPDATE [UserInfo] SET [Name] = @Name, [FullName] = @FullName, [IsAdministrator] = @IsAdministrator, CanAdd = @CanAdd, CanDelete = @CanDelete, CanEdit = @CanEdit, IsEnabled = @IsEnabled, ProtectedCustomSecurityXml = @ProtectedCustomSecurityXml, [Email] = @Email, HasAccessRDM = @HasAccessRDM, HasAccessPVM = @HasAccessPVM, HasAccessWeb = @HasAccessWeb, HasAccessWebLogin = @HasAccessWebLogin WHERE [ID] = @ID";

            var result = DataSource.ExecuteNonQuery(query,
                dbTransaction,
                parameters);
        }

        /// <summary>
        /// Updates the profile row by profile ID, with the same length limits as InsertUserProfile.
        /// Unlike the insert, it leaves UserName and ModifiedDate unchanged.
        /// </summary>
        protected virtual void UpdateUserProfile(UserEntity user, IDbTransaction dbTransaction)
        {
            var query = @"UPDATE [UserProfile] SET [UserFirstName] = @UserFirstName, [UserLastName] = @UserLastName, [UserCompanyName] = @UserCompanyName, [UserPhone] = @UserPhone, [UserFax] = @UserFax, [UserState] = @UserState, [UserAddress] = @UserAddress, [UserCountryCode] = @UserCountryCode, [UserCountryName] = @UserCountryName, [GravatarEmail] = @GravatarEmail, [Culture] = @Culture {0} WHERE [ID] = @ID";
            var parameters = new List<IDbDataParameter>();
            parameters.Add(DataSource.CreateParameter("UserFirstName", SubDataSource.ToDBString(user.UserProfile.FirstName, 100)));
            parameters.Add(DataSource.CreateParameter("UserLastName", SubDataSource.ToDBString(user.UserProfile.LastName, 100)));
            parameters.Add(DataSource.CreateParameter("UserCompanyName", SubDataSource.ToDBString(user.UserProfile.CompanyName, 100)));
            parameters.Add(DataSource.CreateParameter("UserPhone", SubDataSource.ToDBString(user.UserProfile.Phone, 50)));
            parameters.Add(DataSource.CreateParameter("UserFax", SubDataSource.ToDBString(user.UserProfile.Fax, 50)));
            parameters.Add(DataSource.CreateParameter("UserState", SubDataSource.ToDBString(user.UserProfile.State, 50)));
            parameters.Add(DataSource.CreateParameter("UserAddress", SubDataSource.ToDBString(user.UserProfile.Address, 100)));
            parameters.Add(DataSource.CreateParameter("UserCountryCode", SubDataSource.ToDBString(user.UserProfile.CountryCode, 5)));
            parameters.Add(DataSource.CreateParameter("UserCountryName", SubDataSource.ToDBString(user.UserProfile.CountryName, 100)));
            parameters.Add(DataSource.CreateParameter("GravatarEmail", SubDataSource.ToDBString(user.UserProfile.GravatarEmail, 100)));
            parameters.Add(DataSource.CreateParameter("Culture", SubDataSource.ToDBString(user.UserProfile.Culture, 15)));

            // The nested {0} keeps a marker after the phone columns for the job-title step, the
            // same way as in InsertUserProfile.
            if (IsUserProfilePhoneNumbersSupported)
            {
                query = string.Format(query, ", [UserWorkPhone] = @UserWorkPhone, [UserCellPhone] = @UserCellPhone{0}");
                parameters.Add(DataSource.CreateParameter("UserWorkPhone", SubDataSource.ToDBString(user.UserProfile.Workphone, 50)));
                parameters.Add(DataSource.CreateParameter("UserCellPhone", SubDataSource.ToDBString(user.UserProfile.CellPhone, 50)));
            }

            if (IsUserProfileJobTitleSupported)
            {
                query = string.Format(query, ", [UserJobTitle] = @UserJobTitle, [UserDepartment] = @UserDepartment");
                parameters.Add(DataSource.CreateParameter("UserJobTitle", SubDataSource.ToDBString(user.UserProfile.JobTitle, 200)));
                parameters.Add(DataSource.CreateParameter("UserDepartment", SubDataSource.ToDBString(user.UserProfile.Department, 200)));
            }
            else
            {
                // Clears the marker left by either the original text or the phone step.
                query = string.Format(query, string.Empty);
            }

            // ID is added last, but only the name matters to the parameter binding, not the
            // position.
            parameters.Add(DataSource.CreateParameter("ID", user.UserProfile.ID));

            var result = DataSource.ExecuteNonQuery(query,
            dbTransaction,
            parameters.ToArray());
        }

        /// <summary>
        /// Updates the security row by ID. {0} collects optional SET clauses built below: Name for
        /// roles only; ServerUserType and login email for users only; then repositories and licence
        /// type for either.
        /// </summary>
        protected virtual void UpdateUserSecurity(UserEntity user, IDbTransaction dbTransaction)
        {
            string query = @"UPDATE [UserSecurity] SET [IsAdministrator] = @IsAdministrator, CanAdd = @CanAdd, CanDelete = @CanDelete, CanEdit = @CanEdit, IsEnabled = @IsEnabled, ProtectedCustomSecurityXml = @ProtectedCustomSecurityXml, ModifiedDate = @ModifiedDate, ModifiedWindowsUsername = @ModifiedWindowsUsername, ModifiedLoggedUserName = @ModifiedLoggedUserName {0}, HasAccessRDM = @HasAccessRDM, HasAccessPVM = @HasAccessPVM, HasAccessWeb = @HasAccessWeb, HasAccessWebLogin = @HasAccessWebLogin WHERE [ID] = @ID";

            var parameters = new List<IDbDataParameter>();
            parameters.AddRange(new[] { DataSource.CreateParameter("IsAdministrator", user.UserSecurity.IsAdministrator),
                                     DataSource.CreateParameter("CanAdd", user.UserSecurity.CanAdd),
                                     DataSource.CreateParameter("CanDelete", user.UserSecurity.CanDelete),
                                     DataSource.CreateParameter("CanEdit", user.UserSecurity.CanEdit),
                                     DataSource.CreateParameter("IsEnabled", user.UserSecurity.IsEnabled),
                                     DataSource.CreateParameter("ProtectedCustomSecurityXml", user.UserSecurity.GetProtectCustomSecurity()),
                                     DataSource.CreateParameter("ModifiedDate", DateTime.Now.ToUniversalTime()),
                                     DataSource.CreateParameter("ModifiedWindowsUsername", SubDataSource.ToDBString(SecurityManager.CurrentWindowsUserName)),
                                     DataSource.CreateParameter("ModifiedLoggedUserName", SubDataSource.ToDBString(SecurityManager.CurrentLoggedUserName))
            });



            // Roles may be renamed here. A user's Name is not changed through this statement.
            bool isRole = user.UserSecurity.UserType == (int)UserType.Role;

            string setNameQueryPart = string.Empty;
            if (isRole)
            {
                setNameQueryPart += ", [Name] = @Name";
                parameters.Add(DataSource.CreateParameter("Name", user.UserSecurity.Name));
            }
            else
            {
                // ServerUserType is written only when the data source lists the user's type as
                // supported. For example, with only AD listed, a user of another type keeps the
                // value already stored.
                if (IsAuthenticationTypeSupported)
                {
                    var serverUserType = DataSource.Security.SupportedServerUserTypes();
                    if (!serverUserType.IsNullOrEmpty())
                    {
                        if (serverUserType.Contains(user.UserSecurity.ServerUserType))
                        {
                            // Plain assignment here is equivalent to appending, because nothing
                            // has been added to the string yet in this branch.
                            setNameQueryPart = ", [ServerUserType] = @ServerUserType";
                            parameters.Add(DataSource.CreateParameter("ServerUserType", user.UserSecurity.ServerUserType));
                        }
                    }
                }

                if (IsLoginEmailSupported)
                {
                    setNameQueryPart += ", [UserLoginEmail] = @UserLoginEmail";
                    // A null, empty or whitespace-only login email is stored as DBNull, in line
                    // with InsertUserSecurity.
                    object obj = !user.UserSecurity.LoginEmail.IsNullOrEmptyTrim() ? (object)user.UserSecurity.LoginEmail : DBNull.Value;
                    parameters.Add(DataSource.CreateParameter("UserLoginEmail", obj));
                }
            }

            if (IsRepositorySupported)
            {
                setNameQueryPart += ", [Repositories] = @Repositories";
                parameters.Add(DataSource.CreateParameter("Repositories", user.UserSecurity.Repositories));
            }

            if (IsUserLicenceTypeModeSupported)
            {
                setNameQueryPart += ", [UserLicenceType] = @UserLicenceType";
                parameters.Add(DataSource.CreateParameter("UserLicenceType", user.UserSecurity.UserLicenceType));
            }

            // The access flags and ID are appended after formatting. Their SET clauses are fixed
            // in the template, so they are needed in every case.
            query = string.Format(query, setNameQueryPart);
            parameters.Add(DataSource.CreateParameter("HasAccessRDM", user.UserSecurity.HasAccessRDM));
            parameters.Add(DataSource.CreateParameter("HasAccessPVM", user.UserSecurity.HasAccessPVM));
            parameters.Add(DataSource.CreateParameter("HasAccessWeb", user.UserSecurity.HasAccessWeb));
            parameters.Add(DataSource.CreateParameter("HasAccessWebLogin", user.UserSecurity.HasAccessWebLogin));
            parameters.Add(DataSource.CreateParameter("ID", user.UserSecurity.ID));

            DataSource.ExecuteNonQuery(query,
                 dbTransaction,
                 parameters.ToArray());
        }

        /// <summary>
        /// Returns true when a new account row was inserted and false when an existing one was
        /// updated. Both the existence check and the write run in the caller's transaction.
        /// </summary>
        protected virtual bool UpsertUserAccount(UserEntity user, IDbTransaction dbTransaction)
        {
            if (UserAccountExists(user, dbTransaction))
            {
                UpdateUserAccount(user, dbTransaction);
                return false;
            }
            else
            {
                InsertUserAccount(user, dbTransaction);
                return true;
            }
        }

        /// <summary>
        /// The existence test matches UserInfo on Name, while UpdateUserInfo targets the row by ID.
        /// Returns true only when it inserts.
        /// </summary>
        protected virtual bool UpsertUserInfo(UserEntity user, IDbTransaction dbTransaction)
        {
            if (UserInfoExists(user, dbTransaction))
            {
                UpdateUserInfo(user, dbTransaction);
                return false;
            }
            else
            {
                InsertUserInfo(user, dbTransaction);
                return true;
            }
        }
        /// <summary>
        /// The existence check uses the profile ID, the same key UpdateUserProfile uses.
        /// </summary>
        protected virtual void UpsertUserProfile(UserEntity user, IDbTransaction dbTransaction)
        {
            if (UserProfileExists(user, dbTransaction))
            {
                UpdateUserProfile(user, dbTransaction);
                return;
            }
            InsertUserProfile(user, dbTransaction);
        }

        /// <summary>
        /// The existence check uses the security ID, the same key UpdateUserSecurity uses.
        /// </summary>
        protected virtual void UpsertUserSecurity(UserEntity user, IDbTransaction dbTransaction)
        {
            if (UserSecurityExists(user, dbTransaction))
            {
                UpdateUserSecurity(user, dbTransaction);
                return;
            }

            InsertUserSecurity(user, dbTransaction);
        }

        /// <summary>
        /// The three exists-checks below share one pattern. CASE WHEN EXISTS returns 1 or 0, and
        /// ExecuteScalar&lt;bool&gt; turns that into true or false, all inside the given
        /// transaction.
        /// </summary>
        protected virtual bool UserAccountExists(UserEntity user, IDbTransaction dbTransaction)
        {
            var parameters = new[] { DataSource.CreateParameter("ID", user.UserAccount.ID) };

            return DataSource.ExecuteScalar<bool>(@"SELECT
                                                    CASE WHEN EXISTS (SELECT NULL FROM [UserAccount] WHERE [UserAccount].[ID] = @ID ) THEN 1 ELSE 0 END AS FOUND", dbTransaction, parameters);
        }

        protected virtual bool UserProfileExists(UserEntity user, IDbTransaction dbTransaction)
        {
            var parameters = new[] { DataSource.CreateParameter("ID", user.UserProfile.ID) };

            return DataSource.ExecuteScalar<bool>(@"SELECT
                                                    CASE WHEN EXISTS (SELECT NULL FROM [UserProfile] WHERE [UserProfile].[ID] = @ID ) THEN 1 ELSE 0 END AS FOUND", dbTransaction, parameters);
        }

        protected virtual bool UserSecurityExists(UserEntity user, IDbTransaction dbTransaction)
        {
            var parameters = new[] { DataSource.CreateParameter("ID", user.UserSecurity.ID) };

            return DataSource.ExecuteScalar<bool>(@"SELECT
                                                    CASE WHEN EXISTS (SELECT NULL FROM [UserSecurity] WHERE [UserSecurity].[ID] = @ID ) THEN 1 ELSE 0 END AS FOUND", dbTransaction, parameters);
        }

        /// <summary>
        /// Reads repositories, optionally one by ID. Schemas below version 297 use the simpler
        /// legacy query. The ID filter is added only when the string is a GUID, so an empty or
        /// non-GUID ID returns every repository.
        /// </summary>
        private RepositoryEntity[] GetRepositories(string id)
        {
            if (DataSource.DatabaseVersion < 297)
            {
                return GetRepositoriesLegacy(id);
            }

            var list = new List<RepositoryEntity>();
            using (var connection = DataSource.CreateDbConnection())
            {
                connection.Open();
                var parameters = new List<IDbDataParameter>();

                // IsGuid is checked before new Guid(id) runs, so a malformed string drops the
                // filter instead of throwing a FormatException.
                var hasId = !string.IsNullOrEmpty(id) && id.IsGuid();
                // With @IncludeDefault always bound to 0 below, the first condition is always
                // true. Rows are therefore never excluded by it, and only the optional ID clause
                // narrows the result.
                string query = "SELECT [Repository].* FROM [Repository] WHERE (@IncludeDefault IS NULL OR @IncludeDefault = 0 OR [Repository].[ID] = '00000000-0000-0000-0000-000000000001') {0} ORDER BY [Repository].[ForcedPosition] ASC";
                query = string.Format(query, hasId ? "AND [Repository].[ID] = @ID" : string.Empty);
                // These are typed SqlParameter objects built directly, not through
                // DataSource.CreateParameter.
                parameters.Add(new SqlParameter("@IncludeDefault", SqlDbType.TinyInt) { Value = 0 });
                if (hasId)
                {
                    parameters.Add(new SqlParameter("@ID", SqlDbType.UniqueIdentifier) { Value = new Guid(id) });
                }
                foreach (DataRow dataRow in DataSource.GetData(query, parameters.ToArray(), connection).Rows)
                {
                    list.Add(RepositoryEntity.ToEntity(dataRow));
                }

                return list.ToArray();
            }
        }

        private RepositoryEntity[] GetRepositoriesLegacy(string id)
        {
            var list = new List<RepositoryEntity>();

            using (var dbConnection = DataSource.CreateDbConnection())
            {
                dbConnection.Open();
                var parameters = new List<IDbDataParameter>();

                bool hasId = !string.IsNullOrEmpty(id) && id.IsGuid();
                string query = hasId
                    ? "SELECT [Repository].* FROM [Repository] WHERE [Repository].[ID] = @ID ORDER BY [Repository].[ForcedPosition] ASC"
                    : "SELECT [Repository].* FROM [Repository] ORDER BY [Repository].[ForcedPosition] ASC";
                if (hasId)
                {
                    parameters.Add(new SqlParameter("@ID", SqlDbType.UniqueIdentifier) { Value = new Guid(id) });
                }

                var table = DataSource.GetData(query, parameters.ToArray(), dbConnection);

                foreach (DataRow dataRow in table.Rows)
                {
                    list.Add(RepositoryEntity.ToEntity(dataRow));
                }

                return list.ToArray();
            }
        }

        /// <summary>
        /// Writes the personal connections XML and a new random cache ID in its own transaction. A
        /// failure is rolled back, logged and shown, but not rethrown, so SavePersonalConnections
        /// still returns true.
        /// </summary>
        private void SavePersonalConnectionsToDb(string content)
        {
            using (var dbConnection = DataSource.CreateDbConnection())
            {
                dbConnection.Open();
                var dbTransaction = dbConnection.BeginTransaction();
                try
                {
                    // Both columns are set in one statement, so the XML and its cache ID cannot
                    // get out of step.
                    var query = @"UPDATE {0} SET {0}.PrivateConnectionsXml = @PrivateConnectionsXml, {0}.PrivateConnectionCacheID = @PrivateConnectionCacheID WHERE {0}.ID = @ID";
                    query = string.Format(query, IsUserAccountSupported ? "[UserAccount]" : "[UserInfo]");
                    var param = DataSource.CreateParameter("PrivateConnectionsXml", content);
                    // A new GUID on every save means any reader comparing against
                    // GetPrivateConnectionCacheID sees a change after each successful write, even
                    // when the content is identical.
                    var param2 = DataSource.CreateParameter("PrivateConnectionCacheID", Guid.NewGuid());

                    // The ID is passed as the nullable UserInfoID itself, whereas the read methods
                    // pass its string form.
                    var parameters = new IDbDataParameter[] { param, param2, DataSource.CreateParameter("ID", SecurityManager.UserInfoID) };

                    var result = DataSource.ExecuteNonQuery(query, dbTransaction, parameters);

                    dbTransaction.Commit();
                }
                catch (Exception ex)
                {
                    Rollback(dbTransaction);
                    LogManager.LogError(ex);
                    UIService.ShowValidationMessage(MsgResources.UnableToSavePersonalConnectionsCrLfCrLf + ex.Message);
                }
            }
        }

        /// <summary>
        /// Saves the current user's custom security settings in its own transaction. The XML is
        /// protected together with the user ID string, and written to UserSecurity or UserInfo
        /// depending on the schema.
        /// </summary>
        private void SaveUserSettingsToDb()
        {
            using (var dbConnection = DataSource.CreateDbConnection())
            {
                dbConnection.Open();
                var dbTransaction = dbConnection.BeginTransaction();
                try
                {
                    var query = @"UPDATE {0} SET ProtectedCustomSecurityXml = @ProtectedCustomSecurityXml WHERE {0}.ID = @ID";
                    query = string.Format(query, IsUserAccountSupported ? "[UserSecurity]" : "[UserInfo]");

                    // ProtectCustomSecurity receives the user ID as its first argument, so a value
                    // saved for one user ID is tied to that ID.
                    var xmlValue = UserSecurityEntity.ProtectCustomSecurity(SecurityManager.UserInfoID.ToString(), SecurityManager.CustomSecurity.ToXml());
                    var param = DataSource.CreateParameter("ProtectedCustomSecurityXml", xmlValue);
                    var parameters = new IDbDataParameter[] { param, DataSource.CreateParameter("ID", SecurityManager.UserInfoID) };

                    var result = DataSource.ExecuteNonQuery(query, dbTransaction, parameters);

                    dbTransaction.Commit();

                    // The cache is reset only after a successful commit. A rolled-back save keeps
                    // the cached values.
                    ResetUserCache();
                }
                catch (Exception e)
                {
                    Rollback(dbTransaction);
                    LogManager.LogError(e);
                    UIService.ShowValidationMessage(MsgResources.UnableToSaveUser + "\n\n" + e.Message);
                }
            }
        }

        /// <summary>
        /// Matches UserInfo by Name alone. Two entities with different IDs but the same name are
        /// treated as the same existing row.
        /// </summary>
        private bool UserInfoExists(UserEntity user, IDbTransaction dbTransaction)
        {
            var parameters = new[] { DataSource.CreateParameter("Name", user.UserSecurity.Name) };
            return Convert.ToBoolean(DataSource.ExecuteScalar("SELECT CASE WHEN EXISTS (SELECT NULL FROM UserInfo WHERE Name=@Name) THEN 1 ELSE 0 END", dbTransaction, parameters));
        }
    }
}
