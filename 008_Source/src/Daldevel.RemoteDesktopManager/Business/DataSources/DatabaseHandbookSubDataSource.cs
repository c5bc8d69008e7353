/*
 * Reads and writes handbook pages, and their history rows, for a connection, using parameterised
 * SQL against the vwConnectionsHandbook and vwConnectionsHandbookHistory views through the parent
 * database data source. Each public method does nothing, or returns null, when its argument is
 * null. Otherwise it builds its parameters with Database.CreateParameter and passes the SQL to
 * ExecuteNonQuery or GetData. The two read methods turn each returned DataRow into an entity
 * through a private static loader. Every method goes through Database, so Parent must be a
 * DatabaseConnectionDataSource before any call.
 */
using Daldevel.RemoteDesktopManager.Business.Connections;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.Utils;
using System;
using System.Collections.Generic;
using System.Data;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// Handbook storage backed by a database, reached through the parent data source rather than a
    /// connection held by this class.
    /// </summary>
    public class DatabaseHandbookSubDataSource : HandbookSubDataSource
    {
        public DatabaseHandbookSubDataSource()
        {

        }
        
        /// <summary>
        /// Always true, because this storage needs nothing beyond the parent database.
        /// </summary>
        public override bool IsSupported
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// The `as` cast yields null when Parent is unset or of another type. No method checks for
        /// that, so any call would then throw a NullReferenceException at its first
        /// CreateParameter.
        /// </summary>
        protected DatabaseConnectionDataSource Database
        {
            get
            {
                return this.Parent as DatabaseConnectionDataSource;
            }
        }

        /// <summary>
        /// Inserts one row holding all twelve columns, with the ID taken from the page, so the
        /// caller must assign the page ID before calling.
        /// </summary>
        public override void CreateHandbookPage(ConnectionHandbookPage handbook)
        {
            if (handbook == null)
            {
                return;
            }

            // Each @name placeholder in this statement must have a matching CreateParameter call
            // below; a placeholder left without one fails when the statement executes.
            var sql = @"INSERT INTO [vwConnectionsHandbook] ([ID], [ConnectionID], [Name], [Data], [SortPriority], [Default], [CreationDate], [CreationUsername], [CreationLoggedUsername], [ModifiedDate], [ModifiedUsername], [ModifiedLoggedUsername]) VALUES (@ID, @ConnectionID, @Name, @Data, @SortPriority, @Default, @CreationDate, @CreationUsername, @CreationLoggedUsername, @ModifiedDate, @ModifiedUsername, @ModifiedLoggedUsername)";
            var parameters = new List<IDbDataParameter>();
            
            parameters.Add(this.Database.CreateParameter("@ID", handbook.ID));
            parameters.Add(this.Database.CreateParameter("@ConnectionID", handbook.ConnectionID));
            parameters.Add(this.Database.CreateParameter("@Name", handbook.Name));
            parameters.Add(this.Database.CreateParameter("@Data", handbook.Data));
            parameters.Add(this.Database.CreateParameter("@SortPriority", handbook.SortPriority));
            parameters.Add(this.Database.CreateParameter("@Default", handbook.Default));
            parameters.Add(this.Database.CreateParameter("@CreationDate", handbook.CreationDate));
            parameters.Add(this.Database.CreateParameter("@CreationUsername", handbook.CreationUsername));
            parameters.Add(this.Database.CreateParameter("@CreationLoggedUsername", handbook.CreationLoggedUsername));
            parameters.Add(this.Database.CreateParameter("@ModifiedDate", handbook.ModifiedDate));
            parameters.Add(this.Database.CreateParameter("@ModifiedUsername", handbook.ModifiedUsername));
            parameters.Add(this.Database.CreateParameter("@ModifiedLoggedUsername", handbook.ModifiedLoggedUsername));
            // The affected-row count returned here is not used, so an insert that writes nothing
            // goes unreported.
            this.Database.ExecuteNonQuery(sql, parameters.ToArray());
        }

        
        /// <summary>
        /// Deletes by ID only. The other fields of the page play no part in choosing the row.
        /// </summary>
        public override void DeleteHandbookPage(ConnectionHandbookPage handbook)
        {
            if (handbook == null)
            {
                return;
            }
            
            var parameters = new IDbDataParameter[]
            {
                this.Database.CreateParameter("@ID", handbook.ID)
            };
            
            this.Database.ExecuteNonQuery(@"DELETE FROM [vwConnectionsHandbook] WHERE [ID] = @ID", parameters);
        }
        
        /// <summary>
        /// Removes a single history entry by its numeric ID, independently of the page it belongs
        /// to.
        /// </summary>
        public override void DeleteHandbookPageHistory(ConnectionHandbookPageHistory handbookPageHistory)
        {
            if (handbookPageHistory == null)
            {
                return;
            }
            
            var parameters = new IDbDataParameter[]
            {
                this.Database.CreateParameter("@ID", handbookPageHistory.ID)
            };
            
            int rowCount = this.Database.ExecuteNonQuery(@"DELETE FROM vwConnectionsHandbookHistory WHERE ID = @ID", parameters);
        }
        
        /// <summary>
        /// Returns null for a null connection or a null table, and an empty array when the
        /// connection has no pages.
        /// </summary>
        public override ConnectionHandbookPage[] GetHandbookPages(Connection connection)
        {
            if (connection == null)
            {
                return null;
            }

            // The connection ID goes through GetGuidValue before becoming a parameter, whereas the
            // insert and update pass page ID properties unchanged.
            var parameters = new IDbDataParameter[]
            {
                this.Database.CreateParameter("@ConnectionID", this.Database.GetGuidValue(connection.ID))
            };

            // There is no ORDER BY, so pages come back in whatever order the database returns
            // them. SortPriority is loaded but not applied here.
            var table = this.Database.GetData(@"SELECT ID, ConnectionID, Name, Data, SortPriority, [Default], CreationDate, CreationUsername, CreationLoggedUsername, ModifiedDate, ModifiedUsername, ModifiedLoggedUsername FROM [vwConnectionsHandbook] WHERE ConnectionID = @ConnectionID", parameters);

            if (table == null)
            {
                return null;
            }

            var list = new List<ConnectionHandbookPage>();

            foreach (DataRow row in table.Rows)
            {
                list.Add(LoadConnectionHandbookPage(row));
            }

            return list.ToArray();
        }

        /// <summary>
        /// Mirrors GetHandbookPages for the history view, with the same null-in and null-out
        /// behaviour.
        /// </summary>
        public override ConnectionHandbookPageHistory[] GetHandbookPagesHistory(Connection connection)
        {
            if (connection == null)
            {
                return null;
            }

            var parameters = new IDbDataParameter[]
            {
                this.Database.CreateParameter("@ConnectionID", this.Database.GetGuidValue(connection.ID))
            };

            // The column names selected here must match those LoadConnectionHandbookPageHistory
            // indexes; a missing column makes row["..."] throw.
            var table = this.Database.GetData(@"SELECT ID, HistoryType, ConnectionHandbookPageID, ConnectionID, Name, Data, ModifiedDate, ModifiedUsername, ModifiedLoggedUsername FROM [vwConnectionsHandbookHistory] WHERE ConnectionID = @ConnectionID", parameters);

            if (table == null)
            {
                return null;
            }

            var list = new List<ConnectionHandbookPageHistory>();

            foreach (DataRow row in table.Rows)
            {
                list.Add(LoadConnectionHandbookPageHistory(row));
            }

            return list.ToArray();
        }

        /// <summary>
        /// Overwrites every column except ID, including the creation fields, so the caller must
        /// pass a page with its original creation values or they are replaced.
        /// </summary>
        public override void UpdateHandbookPage(ConnectionHandbookPage handbookPage)
        {
            if (handbookPage == null)
            {
                return;
            }

            var sql = @"UPDATE [vwConnectionsHandbook] SET [ConnectionID] = @ConnectionID, [Name] = @Name, [Data] = @Data, [SortPriority] = @SortPriority, [Default] = @Default, [CreationDate] = @CreationDate, [CreationUsername] = @CreationUsername, [CreationLoggedUsername] = @CreationLoggedUsername, [ModifiedDate] = @ModifiedDate, [ModifiedUsername] = @ModifiedUsername, [ModifiedLoggedUsername] = @ModifiedLoggedUsername WHERE [ID] = @ID";
            var parameters = new List<IDbDataParameter>();
            
            parameters.Add(this.Database.CreateParameter("@ConnectionID", handbookPage.ConnectionID));
            parameters.Add(this.Database.CreateParameter("@Name", handbookPage.Name));
            parameters.Add(this.Database.CreateParameter("@Data", handbookPage.Data));
            parameters.Add(this.Database.CreateParameter("@SortPriority", handbookPage.SortPriority));
            parameters.Add(this.Database.CreateParameter("@Default", handbookPage.Default));
            parameters.Add(this.Database.CreateParameter("@CreationDate", handbookPage.CreationDate));
            parameters.Add(this.Database.CreateParameter("@CreationUsername", handbookPage.CreationUsername));
            parameters.Add(this.Database.CreateParameter("@CreationLoggedUsername", handbookPage.CreationLoggedUsername));
            parameters.Add(this.Database.CreateParameter("@ModifiedDate", handbookPage.ModifiedDate));
            parameters.Add(this.Database.CreateParameter("@ModifiedUsername", handbookPage.ModifiedUsername));
            parameters.Add(this.Database.CreateParameter("@ModifiedLoggedUsername", handbookPage.ModifiedLoggedUsername));
            // @ID is added last to match its place in the WHERE clause at the end of the
            // statement. The list therefore follows the order in which the placeholders appear in
            // the SQL.
            parameters.Add(this.Database.CreateParameter("@ID", handbookPage.ID));
            this.Database.ExecuteNonQuery(sql, parameters.ToArray());
        }

        /// <summary>
        /// Builds a page from a row selected by GetHandbookPages. A column that is null, DBNull or
        /// empty leaves the matching property at whatever the constructor gave it.
        /// </summary>
        private static ConnectionHandbookPage LoadConnectionHandbookPage(DataRow row)
        {
            var result = new ConnectionHandbookPage();

            if (!DataSetUtils.IsNullOrDBNullOrEmpty(row["ID"]))
            {
                // Converting through ToString and then ToGuid works whether the provider returns
                // the column as a Guid or as text.
                result.ID = row["ID"].ToString().ToGuid();
            }

            if (!DataSetUtils.IsNullOrDBNullOrEmpty(row["ConnectionID"]))
            {
                result.ConnectionID = row["ConnectionID"].ToString().ToGuid();
            }

            if (!DataSetUtils.IsNullOrDBNullOrEmpty(row["Name"]))
            {
                result.Name = row["Name"].ToString();
            }

            if (!DataSetUtils.IsNullOrDBNullOrEmpty(row["Data"]))
            {
                result.Data = row["Data"].ToString();
            }

            if (!DataSetUtils.IsNullOrDBNullOrEmpty(row["SortPriority"]))
            {
                // A direct unboxing cast: it succeeds only if the column arrives boxed as Int32,
                // and a long or decimal value throws InvalidCastException.
                result.SortPriority = (int)row["SortPriority"];
            }

            if (!DataSetUtils.IsNullOrDBNullOrEmpty(row["Default"]))
            {
                // Same unboxing rule as SortPriority: the value must arrive boxed as a bool.
                result.Default = (bool)row["Default"];
            }

            if (!DataSetUtils.IsNullOrDBNullOrEmpty(row["CreationDate"]))
            {
                // The value is turned into text and parsed back with DateTime.Parse. Both steps
                // use the current culture, so they agree on the format.
                result.CreationDate = DateTime.Parse(row["CreationDate"].ToString());
            }

            if (!DataSetUtils.IsNullOrDBNullOrEmpty(row["CreationUsername"]))
            {
                result.CreationUsername = row["CreationUsername"].ToString();
            }

            if (!DataSetUtils.IsNullOrDBNullOrEmpty(row["CreationLoggedUsername"]))
            {
                result.CreationLoggedUsername = row["CreationLoggedUsername"].ToString();
            }

            if (!DataSetUtils.IsNullOrDBNullOrEmpty(row["ModifiedDate"]))
            {
                result.ModifiedDate = DateTime.Parse(row["ModifiedDate"].ToString());
            }

            if (!DataSetUtils.IsNullOrDBNullOrEmpty(row["ModifiedUsername"]))
            {
                result.ModifiedUsername = row["ModifiedUsername"].ToString();
            }

            if (!DataSetUtils.IsNullOrDBNullOrEmpty(row["ModifiedLoggedUsername"]))
            {
                result.ModifiedLoggedUsername = row["ModifiedLoggedUsername"].ToString();
            }

            return result;
        }
        
        /// <summary>
        /// Builds a history entry from a row selected by GetHandbookPagesHistory, using the same
        /// skip-if-empty rule as the page loader.
        /// </summary>
        private static ConnectionHandbookPageHistory LoadConnectionHandbookPageHistory(DataRow row)
        {
            var result = new ConnectionHandbookPageHistory();
            
            if (!DataSetUtils.IsNullOrDBNullOrEmpty(row["ID"]))
            {
                // Convert.ToInt32 accepts any numeric column type, unlike the direct cast used for
                // SortPriority. For example, a long 42 becomes 42, while a value outside the Int32
                // range throws OverflowException.
                result.ID = Convert.ToInt32(row["ID"]);
            }
            
            if (!DataSetUtils.IsNullOrDBNullOrEmpty(row["HistoryType"]))
            {
                result.HistoryType = row["HistoryType"].ToString();
            }
            
            if (!DataSetUtils.IsNullOrDBNullOrEmpty(row["ConnectionHandbookPageID"]))
            {
                // The page and connection IDs are kept here as plain strings, not converted to
                // Guid as in LoadConnectionHandbookPage.
                result.ConnectionHandbookPageID = row["ConnectionHandbookPageID"].ToString();
            }
            
            if (!DataSetUtils.IsNullOrDBNullOrEmpty(row["ConnectionID"]))
            {
                result.ConnectionID = row["ConnectionID"].ToString();
            }
            
            if (!DataSetUtils.IsNullOrDBNullOrEmpty(row["Name"]))
            {
                result.Name = row["Name"].ToString();
            }
            
            if (!DataSetUtils.IsNullOrDBNullOrEmpty(row["Data"]))
            {
                result.Data = row["Data"].ToString();
            }
            
            if (!DataSetUtils.IsNullOrDBNullOrEmpty(row["ModifiedDate"]))
            {
                // Uses the same text round trip as the page loader's dates, so the current culture
                // governs both formatting and parsing.
                result.ModifiedDate = DateTime.Parse(row["ModifiedDate"].ToString());
            }
            
            if (!DataSetUtils.IsNullOrDBNullOrEmpty(row["ModifiedUsername"]))
            {
                result.ModifiedUsername = row["ModifiedUsername"].ToString();
            }
            
            if (!DataSetUtils.IsNullOrDBNullOrEmpty(row["ModifiedLoggedUsername"]))
            {
                result.ModifiedLoggedUsername = row["ModifiedLoggedUsername"].ToString();
            }

            return result;
        }
    }
}
