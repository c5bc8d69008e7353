/*
 * Keeps per-connection check-out, edit-lock and closed states as rows of a ConnectionState table,
 * reached through the parent DatabaseConnectionDataSource. Each public operation first returns
 * false or null when the feature is unsupported or the application is offline, then runs one
 * parameterized statement. Taking a state inserts a row stamped with the current repository, user,
 * machine and UTC time. Releasing one deletes every row for the connection in that state through
 * InternalState. Lookups treat a row as live only while its ExpirationDate is null or later than
 * UTC now, so expired rows stay in the table but stop being reported by GetCheckOut, GetLockEdit
 * and CheckOutExists.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Daldevel.RemoteDesktopManager.Business.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class DatabaseStateSubDataSource : StateSubDataSource
    {
        public DatabaseStateSubDataSource()
            : base()
        {
        }

        /// <summary>
        /// Null when the parent is another kind of data source; InternalState tests for that before
        /// use.
        /// </summary>
        protected DatabaseConnectionDataSource Database
        {
            get { return Parent as DatabaseConnectionDataSource; }
        }

        /// <summary>
        /// Deletes every CheckOut row for the connection, whoever created it.
        /// </summary>
        public override bool CheckIn(Guid connectionID)
        {
            return InternalState(connectionID, ConnectionStateType.CheckOut);
        }

        /// <summary>
        /// Refuses a new check-out while an unexpired one exists for the connection. The caller's
        /// expirationDate is stored unchanged and later compared with UTC now, so it must be
        /// expressed in UTC. Returns true once the insert has run, without checking the affected
        /// row count.
        /// </summary>
        public override bool CheckOut(Connection connection, string comment, DateTime? expirationDate)
        {
            if (!IsSupported)
                return false;
          
            if (OfflineManager.IsOffline)
                return false;

            if (connection.ID == Guid.Empty)
                return false;

            //Check if a checkout already exists
            if (CheckOutExists(connection.ID))
                return false;

            // CreationDate, CreationUsername and CreationLoggedUserName are filled from
            // @StateDate, @WindowsUserName and @CurrentLoggedUserName, so the row records when, by
            // whom and from where the check-out was taken.
            IDbDataParameter[] parameters = new[]
            {
                Database.CreateParameter("@ID", Guid.NewGuid()),
                Database.CreateParameter("@ConnectionID", connection.ID),
                Database.CreateParameter("@RepositoryID", RepositoryManager.RepositoryID),
                Database.CreateParameter("@UserID", SecurityManager.UserInfoID),
                Database.CreateParameter("@State", ConnectionStateType.CheckOut),
                Database.CreateParameter("@Comment", comment),
                Database.CreateParameter("@ExpirationDate", expirationDate),
                Database.CreateParameter("@MachineName", Environment.MachineName),
                Database.CreateParameter("@StateDate", DateTime.UtcNow),
                Database.CreateParameter("@WindowsUserName", SecurityManager.CurrentWindowsUserName),
                Database.CreateParameter("@CurrentLoggedUserName", SecurityManager.CurrentLoggedUserName)
            };

            int val = Database.ExecuteNonQuery("INSERT INTO ConnectionState (ID, ConnectionID, RepositoryID, UserID, State, Comment, ExpirationDate, MachineName, CreationDate, CreationUsername, CreationLoggedUserName) VALUES (@ID, @ConnectionID, @RepositoryID, @UserID, @State, @Comment, @ExpirationDate, @MachineName, @StateDate, @WindowsUserName, @CurrentLoggedUserName)", parameters);
            
            return true;
        }

        /// <summary>
        /// Returns null when unsupported or offline, otherwise an array, which is empty when no
        /// rows match. Only rows of the current repository whose State column is 0 are read, with
        /// no expiration filter. A failure is logged silently, and the rows read before it are
        /// still returned.
        /// </summary>
        public override ConnectionStateInformation[] GetAllConnectionStates()
        {
            if (!IsSupported)
                return null;

            if (OfflineManager.IsOffline)
                return null;

            List<ConnectionStateInformation> result = new List<ConnectionStateInformation>();

            // The repository filter is the current RepositoryManager value, not the parent's
            // RepositoryID.
            IDbDataParameter[] parameters = new[]
            {
                Database.CreateParameter("@RepositoryID", RepositoryManager.RepositoryID),
            };

            try
            {
                using (IDbConnection connection = Database.CreateDbConnection(-1, false))
                {
                    connection.Open();
                    using (IDataReader reader = Database.ExecuteReader("SELECT ConnectionID, UserID, State, ExpirationDate, MachineName, IsRemoteConnection FROM ConnectionState WHERE (RepositoryID = @RepositoryID) AND (State = 0)", connection, parameters))
                    {
                        while (reader.Read())
                        {
                            ConnectionStateInformation stateInfo = new ConnectionStateInformation();
                            stateInfo.ConnectionID = DataReaderUtils.ReadGuid(reader, 0);
                            stateInfo.UserID = DataReaderUtils.ReadGuid(reader, 1);
                            stateInfo.State = DataReaderUtils.ReadEnum<ConnectionStateType>(reader, 2);
                            stateInfo.ExpirationDate = DataReaderUtils.ReadNullableDateTime(reader, 3);
                            stateInfo.MachineName = DataReaderUtils.ReadString(reader, 4);

                            result.Add(stateInfo);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogManager.LogSilentError(e);
            }

            return result.ToArray();
        }

        /// <summary>
        /// Returns the first unexpired CheckOut row for the connection and ignores any further
        /// matches, or returns null when none exists. Errors while opening the connection or
        /// querying propagate. An error while mapping the row is logged at debug level and yields
        /// null.
        /// </summary>
        public override ConnectionStateInformationDetail GetCheckOut(string connectionID)
        {
            if (!IsSupported)
                return null;

            if (OfflineManager.IsOffline)
                return null;

            if (String.IsNullOrEmpty(connectionID))
                return null;

            IDbDataParameter[] parameters = new[]
            {
                Database.CreateParameter("@ConnectionID", connectionID),
                Database.CreateParameter("@State", ConnectionStateType.CheckOut),
                Database.CreateParameter("@CurrentDate", DateTime.UtcNow)
            };

            using (IDbConnection connection = Database.CreateDbConnection(-1, false))
            {
                connection.Open();
                using (IDataReader reader = Database.ExecuteReader("SELECT ConnectionID, RepositoryID, UserID, State, Comment, ExpirationDate, MachineName, CreationDate, CreationUsername, CreationLoggedUserName FROM ConnectionState WHERE (ConnectionID = @ConnectionID) AND (State = @State) AND ((ExpirationDate IS NULL) OR (ExpirationDate > @CurrentDate))", connection, parameters))
                {
                    if (reader.Read())
                    {
                        try
                        {
                            ConnectionStateInformationDetail state = new ConnectionStateInformationDetail();
                            state.ConnectionID = DataReaderUtils.ReadGuid(reader, 0);
                            state.RepositoryID = DataReaderUtils.ReadGuid(reader, 1);
                            state.UserID = DataReaderUtils.ReadGuid(reader, 2);
                            state.State = DataReaderUtils.ReadEnum<ConnectionStateType>(reader, 3);
                            state.Comment = DataReaderUtils.ReadString(reader, 4);
                            state.ExpirationDate = DataReaderUtils.ReadNullableDateTime(reader, 5);
                            state.MachineName = DataReaderUtils.ReadString(reader, 6);
                            state.CreationDate = DataReaderUtils.ReadDateTime(reader, 7, default(DateTime?));
                            state.CreationUsername = DataReaderUtils.ReadString(reader, 8);
                            state.CreationLoggedUserName = DataReaderUtils.ReadString(reader, 9);

                            return state;
                        }
                        catch (Exception e)
                        {
                            LogManager.LogDebug(e);
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Same lookup as GetCheckOut, but for the LockEdit state. Comment and ExpirationDate are
        /// not selected, so the column ordinals shift down: MachineName sits at 4 rather than 6.
        /// </summary>
        public override ConnectionStateInformationDetail GetLockEdit(string connectionID)
        {
            if (!IsSupported)
                return null;

            if (OfflineManager.IsOffline)
                return null;

            if (String.IsNullOrEmpty(connectionID))
                return null;

            IDbDataParameter[] parameters = new[]
            {
                Database.CreateParameter("@ConnectionID", connectionID),
                Database.CreateParameter("@State", ConnectionStateType.LockEdit),
                Database.CreateParameter("@CurrentDate", DateTime.UtcNow)
            };

            using (IDbConnection connection = Database.CreateDbConnection(-1, false))
            {
                connection.Open();
                using (IDataReader reader = Database.ExecuteReader("SELECT ConnectionID, RepositoryID, UserID, State, MachineName, CreationDate, CreationUsername, CreationLoggedUserName FROM ConnectionState WHERE (ConnectionID = @ConnectionID) AND (State = @State) AND ((ExpirationDate IS NULL) OR (ExpirationDate > @CurrentDate))", connection, parameters))
                {
                    if (reader.Read())
                    {
                        try
                        {
                            ConnectionStateInformationDetail state = new ConnectionStateInformationDetail();
                            state.ConnectionID = DataReaderUtils.ReadGuid(reader, 0);
                            state.RepositoryID = DataReaderUtils.ReadGuid(reader, 1);
                            state.UserID = DataReaderUtils.ReadGuid(reader, 2);
                            state.State = DataReaderUtils.ReadEnum<ConnectionStateType>(reader, 3);
                            state.MachineName = DataReaderUtils.ReadString(reader, 4);
                            state.CreationDate = DataReaderUtils.ReadDateTime(reader, 5, default(DateTime?));
                            state.CreationUsername = DataReaderUtils.ReadString(reader, 6);
                            state.CreationLoggedUserName = DataReaderUtils.ReadString(reader, 7);

                            return state;
                        }
                        catch (Exception e)
                        {
                            LogManager.LogDebug(e);
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Virtual groups are never locked. A lock taken at 10:00 UTC stops being returned by
        /// GetLockEdit after 10:20, even if ReleaseLockEdit is never called.
        /// </summary>
        public override bool LockEdit(Connection connection)
        {
            if (!IsSupported)
                return false;
          
            if (OfflineManager.IsOffline)
                return false;

            if (connection.ID == Guid.Empty)
                return false;

            if (connection.ConnectionType == ConnectionType.Group && connection.GroupDetails.IsVirtual)
                return false;

            DateTime expiration = DateTime.UtcNow.AddMinutes(20);
            //In case for any reason it didn't get checkin, expire after 20 minutes

            IDbDataParameter[] parameters = new[]
            {
                Database.CreateParameter("@ID", Guid.NewGuid()),
                Database.CreateParameter("@ConnectionID", connection.ID),
                Database.CreateParameter("@RepositoryID", RepositoryManager.RepositoryID),
                Database.CreateParameter("@UserID", SecurityManager.UserInfoID),
                Database.CreateParameter("@State", ConnectionStateType.LockEdit),
                Database.CreateParameter("@ExpirationDate", expiration),
                Database.CreateParameter("@MachineName", Environment.MachineName),
                Database.CreateParameter("@StateDate", DateTime.UtcNow),
                Database.CreateParameter("@WindowsUserName", SecurityManager.CurrentWindowsUserName),
                Database.CreateParameter("@CurrentLoggedUserName", SecurityManager.CurrentLoggedUserName)
            };

            // Only a SqlException matching error 547 is turned into success, treating the lock as
            // already held; any other SQL error is rethrown to the caller.
            try
            {
                int val = Database.ExecuteNonQuery("INSERT INTO ConnectionState (ID, ConnectionID, RepositoryID, UserID, State, ExpirationDate, MachineName, CreationDate, CreationUsername, CreationLoggedUserName) VALUES (@ID, @ConnectionID, @RepositoryID, @UserID, @State, @ExpirationDate, @MachineName, @StateDate, @WindowsUserName, @CurrentLoggedUserName)", parameters);
            }
            catch (SqlException e)
            {
                if (ErrorManager.IsSQLException(e, new[] { 547 })) //Already Lock Edit
                    return true;

                throw;
            }

            return true;
        }
        
        /// <summary>
        /// Moves this user's rows on this machine from the state stored as 2 to Closed, leaving
        /// rows of other users or machines untouched. Returns true even when no row matched.
        /// </summary>
        public override bool MarkAsClosed(Guid connectionID)
        {
            if (!IsSupported)
                return false;
          
            if (OfflineManager.IsOffline)
                return false;

            if (connectionID == Guid.Empty)
                return false;

            IDbDataParameter[] parameters = new[]
            {
                Database.CreateParameter("@ConnectionID", connectionID),
                Database.CreateParameter("@State", ConnectionStateType.Closed),
                Database.CreateParameter("@UserID", SecurityManager.UserInfoID),
                Database.CreateParameter("@MachineName", Environment.MachineName)
            };

            int val = Database.ExecuteNonQuery("UPDATE ConnectionState SET State = @State WHERE (ConnectionID = @ConnectionID) AND (UserID = @UserID) AND (State = 2 ) AND (MachineName = @MachineName)", parameters);
            
            return true;
        }

        /// <summary>
        /// Deletes every Closed row for the connection, across all users and machines.
        /// </summary>
        public override bool MarkAsClosedRunnings(Guid connectionID)
        {
            return InternalState(connectionID, ConnectionStateType.Closed);
        }

        /// <summary>
        /// Deletes every LockEdit row for the connection, including locks held by other users.
        /// </summary>
        public override bool ReleaseLockEdit(Guid connectionID)
        {
            return InternalState(connectionID, ConnectionStateType.LockEdit);
        }

        /// <summary>
        /// Counts CheckOut rows for the connection that have no expiration or expire after UTC now.
        /// For example, a check-out that expired an hour ago no longer counts, so CheckOut may
        /// insert a new row beside it. Returns false when unsupported or offline.
        /// </summary>
        protected virtual bool CheckOutExists(Guid connectionID)
        {
            if (!IsSupported)
                return false;

            if (OfflineManager.IsOffline)
                return false;

            IDbDataParameter[] parameters = new[]
            {
                Database.CreateParameter("@ConnectionID", connectionID),
                Database.CreateParameter("@State", ConnectionStateType.CheckOut),
                Database.CreateParameter("@CurrentDate", DateTime.UtcNow)
            };

            return Database.ExecuteScalar("SELECT COUNT(*) FROM ConnectionState WHERE ConnectionID = @ConnectionID AND (State = @State) AND ((ExpirationDate IS NULL) OR (ExpirationDate > @CurrentDate))", parameters) > 0;
        }

        /// <summary>
        /// Shared delete behind CheckIn, ReleaseLockEdit and MarkAsClosedRunnings. It removes all
        /// rows for the connection in the given state, with no filter on repository, user or
        /// machine. It returns false before touching the database when unsupported, offline, given
        /// an empty ID, or lacking a database parent. Otherwise it returns true once the delete has
        /// run, even if no row existed.
        /// </summary>
        private bool InternalState(Guid connectionID, ConnectionStateType state)
        {
            if (!IsSupported)
                return false;

            if (OfflineManager.IsOffline)
                return false;

            if (connectionID == Guid.Empty)
                return false;


            if (Database == null)
                return false;

            IDbDataParameter[] parameters = new[]
            {
                Database.CreateParameter("@ConnectionID", connectionID),
                Database.CreateParameter("@State", state),
            };

            int val = Database.ExecuteNonQuery("DELETE FROM ConnectionState WHERE (ConnectionID = @ConnectionID) AND (State = @State)", parameters);
         
            return true;
        }
    }
}
