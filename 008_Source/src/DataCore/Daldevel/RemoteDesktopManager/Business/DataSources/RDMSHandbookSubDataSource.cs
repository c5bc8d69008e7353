/*
 * Handles handbook page operations for the server-backed data source by forwarding each call to
 * the parent source's Client. Create and update treat a null reply from the client as failure and
 * throw. The delete and read methods pass the request through. A null argument makes the writers,
 * the deletes and the history read return without contacting the server. IsSupported allows the
 * feature only when the parent is online and passes a server version check.
 */
#region

using System;
using System.Security;
using Daldevel.RemoteDesktopManager.Business.Connections;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Helpers;
using Daldevel.RemoteDesktopManager.Managers;

#endregion

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class RDMSHandbookSubDataSource : HandbookSubDataSource
    {
        public RDMSHandbookSubDataSource()
        {

        }
        /// <summary>
        /// A null page is ignored without error. Otherwise a null reply from
        /// Client.CreateConnectionHandbookPage becomes a plain Exception, so callers learn of
        /// failure only through a thrown exception.
        /// </summary>
        public override void CreateHandbookPage(ConnectionHandbookPage handbook)
        {
            if (handbook == null)
            {
                return;
            }

            if (DataSource.Client.CreateConnectionHandbookPage(handbook) == null)
            {
                throw new Exception(A.c77fc2b23e7c2c0d4830319f4ea4069ff.c3e7cfa6049f1b1d3239ae603bc5f055c(597345));
            }
        }
        /// <summary>
        /// Same contract as CreateHandbookPage: a null page does nothing, and a null client reply
        /// throws.
        /// </summary>
        public override void UpdateHandbookPage(ConnectionHandbookPage handbookPage)
        {
            if (handbookPage == null)
            {
                return;
            }

            if (DataSource.Client.UpdateConnectionHandbookPage(handbookPage) == null)
            {
                throw new Exception(A.c77fc2b23e7c2c0d4830319f4ea4069ff.c3e7cfa6049f1b1d3239ae603bc5f055c(597345));
            }
        }

		#region Public Properties

		/// <summary>
		/// The offline test comes first, so an offline parent reports false without running the
		/// version comparison.
		/// </summary>
		public override bool IsSupported
        {
            get
            {
                return DataSource.IsOffline ? false : DataSource.IsSupportedSinceVersion(A.c77fc2b23e7c2c0d4830319f4ea4069ff.c3e7cfa6049f1b1d3239ae603bc5f055c(597378));
            }
        }

        #endregion

        #region Virtual Properties

        /// <summary>
        /// Cast with as, so if Parent is any other type this is null and every member that reaches
        /// Client throws NullReferenceException.
        /// </summary>
        protected RDMSConnectionDataSource DataSource => Parent as RDMSConnectionDataSource;

        #endregion
        /// <summary>
        /// The server is asked to delete the page by its ID only.
        /// </summary>
        public override void DeleteHandbookPage(ConnectionHandbookPage handbook)
        {
            if (handbook == null)
            {
                return;
            }
            bool r = DataSource.Client.DeleteConnectionHandbookPage(handbook.ID);

        }
        public override void DeleteHandbookPageHistory(ConnectionHandbookPageHistory handbookPageHistory)
        {
            if (handbookPageHistory == null)
            {
                return;
            }
            // The history entry's ID is sent as a string through ToString, while page deletion
            // passes the ID as is.
            var isDeleted = DataSource.Client.DeleteConnectionHandbookHistory(handbookPageHistory.ID.ToString());

        }
        public override ConnectionHandbookPage[] GetHandbookPages(Connection connection)
        {
            return DataSource.Client.GetConnectionHandbookPages(connection.ID);
        }
        /// <summary>
        /// A null connection yields null rather than an empty array, so callers must handle null.
        /// </summary>
        public override ConnectionHandbookPageHistory[] GetHandbookPagesHistory(Connection connection)
        {
            if (connection == null)
            {
                return null;
            }

            return DataSource.Client.GetConnectionWikiHistories(connection.ID);
        }
    }
}
