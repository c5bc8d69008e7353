/*
 * Handles connection check-out, edit locking and close marking for the server-backed data source
 * by forwarding to the parent's Client. Each operation runs the same guards in order: feature
 * support, then a non-empty connection ID, then the global offline flag, and only after that calls
 * the server. Boolean operations return false when a guard fails and true otherwise. The query
 * methods return null in the same cases. MarkAsClosedRunnings is gated on a server capability flag
 * rather than the version check the others use.
 */
using System;
using System.Net.Http;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business.Results;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class RDMSStateSubDataSource : StateSubDataSource
    {
        public RDMSStateSubDataSource()
        {

        }
        #region Public Properties

        /// <summary>
        /// Version check only. Unlike the handbook variant it does not test offline state, which is
        /// why every method checks OfflineManager.IsOffline itself.
        /// </summary>
        public override bool IsSupported
        {
            get { return this.DataSource.IsSupportedSinceVersion(A.c77fc2b23e7c2c0d4830319f4ea4069ff.c3e7cfa6049f1b1d3239ae603bc5f055c(597378)); }
        }

        /// <summary>
        /// Read from the parent's ServerInfo, so it reflects what the connected server reports
        /// rather than a version comparison.
        /// </summary>
        public override bool IsSupportedMarkAsClosedRunnings
        {
            get { return this.DataSource.ServerInfo.SupportsMarkAsClosedRunnings; }
        }

        #endregion

        #region Virtual Properties

        /// <summary>
        /// Cast with as, so a parent of any other type leaves this null and any member that reaches
        /// Client throws NullReferenceException.
        /// </summary>
        protected RDMSConnectionDataSource DataSource => Parent as RDMSConnectionDataSource;

        #endregion

        #region StateSubDataSource

        /// <summary>
        /// Example: Guid.Empty returns false before any server call, and a valid ID also returns
        /// false while OfflineManager.IsOffline is true.
        /// </summary>
        public override bool CheckIn(Guid connectionID)
        {
            if (!this.IsSupported) { return false; }
            if (connectionID == Guid.Empty) { return false; }

            if (OfflineManager.IsOffline)
            {
                return false;
            }

            var result = this.DataSource.Client.CheckIn(connectionID);

            // False comes only from the guards above, so true means the request was issued without
            // throwing.
            return true;
        }

        /// <summary>
        /// comment and expirationDate are forwarded unchanged, and a null expirationDate is passed
        /// on as null.
        /// </summary>
        public override bool CheckOut(Connection connection, string comment, Nullable<DateTime> expirationDate)
        {
            if (!this.IsSupported) { return false; }
            if (connection.ID == Guid.Empty) { return false; }

            if (OfflineManager.IsOffline)
            {
                return false;
            }
            var result = this.DataSource.Client.CheckOut(connection.ID, comment, expirationDate);

            return true;
        }

		/// <summary>
		/// Returns null, not an empty array, when unsupported or offline, so callers must tell that
		/// apart from an empty result.
		/// </summary>
		public override ConnectionStateInformation[] GetAllConnectionStates()
		{
			if (!IsSupported) { return null; }

			if (OfflineManager.IsOffline)
			{
				return null;
			}

			return this.DataSource.Client.GetAllConnectionStates();
		}

		/// <summary>
		/// The ID arrives as a string. Null or empty returns null, but a non-empty string that is
		/// not a GUID makes Guid.Parse throw FormatException once the offline check has passed.
		/// </summary>
		public override ConnectionStateInformationDetail GetCheckOut(string connectionID)
        {
            if (!this.IsSupported) { return null; }
            if (string.IsNullOrEmpty(connectionID)) { return null; }

            if (OfflineManager.IsOffline)
            {
                return null;
            }

            return this.DataSource.Client.GetCheckOut(Guid.Parse(connectionID));
        }

        /// <summary>
        /// Mirrors GetCheckOut for the edit-lock state, with the same null and parse rules.
        /// </summary>
        public override Results.ConnectionStateInformationDetail GetLockEdit(string connectionID)
        {
            if (!this.IsSupported) { return null; }
            if (string.IsNullOrEmpty(connectionID)) { return null; }

            if (OfflineManager.IsOffline)
            {
                return null;
            }

            return this.DataSource.Client.GetLockEdit(Guid.Parse(connectionID));
        }

        /// <summary>
        /// Takes the whole connection, while its counterpart ReleaseLockEdit takes only the bare
        /// ID.
        /// </summary>
        public override bool LockEdit(Connection connection)
        {
            if (!this.IsSupported) { return false; }
            if (connection.ID == Guid.Empty) { return false; }

            if (OfflineManager.IsOffline)
            {
                return false;
            }
            var result = this.DataSource.Client.LockEdit(connection.ID);

            return true;
        }

        public override bool MarkAsClosed(Guid connectionID)
        {
            if (!this.IsSupported) { return false; }
            if (connectionID == Guid.Empty) { return false; }

            if (OfflineManager.IsOffline)
            {
                return false;
            }

            var result = this.DataSource.Client.MarkAsClosed(connectionID);

            return true;
        }

        /// <summary>
        /// Checks IsSupportedMarkAsClosedRunnings instead of IsSupported, so it can run on a server
        /// that fails the version check as long as that server reports the capability.
        /// </summary>
        public override bool MarkAsClosedRunnings(Guid connectionID)
        {
            if (!this.IsSupportedMarkAsClosedRunnings) { return false; }
            if (connectionID == Guid.Empty) { return false; }

            if (OfflineManager.IsOffline)
            {
                return false;
            }

            var result = this.DataSource.Client.MarkAsClosedRunnings(connectionID);

            return true;
        }

        public override bool ReleaseLockEdit(Guid connectionID)
        {
            if (!this.IsSupported) { return false; }
            if (connectionID == Guid.Empty) { return false; }

            if (OfflineManager.IsOffline)
            {
                return false;
            }
            var response = this.DataSource.Client.ReleaseLockEdit(connectionID);

            return true;
        }

        #endregion
    }
}
