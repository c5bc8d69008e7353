/*
 * Forwards email notification subscription reads and saves to the security sub data source, after
 * checking that one exists, supports email notifications and that the connection manager is ready.
 * Both calls return null instead of reaching the data source when any check fails.
 */
using System;
using System.Net.Mail;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class EmailNotificationManager
    {
        #region Properties

        /// <summary>
        /// False when there is no security data source, so callers can test support without a null
        /// check.
        /// </summary>
        public static bool IsSupported
        {
            get { return SecurityDataSource!= null && SecurityDataSource.IsEmailNotificationSupported; }
        }

        /// <summary>
        /// Read from SecurityManager on every access, so each check sees its current value.
        /// </summary>
        private static Business.DataSources.SecuritySubDataSource SecurityDataSource
        {
            get { return SecurityManager.SecurityDataSource; }
        }

        #endregion

        #region Public Functions

        public static Business.Entities.SubscriptionEntity[] GetSubscriptions(Guid userId)
        {
            // Null here means the call was not attempted, not that the user has no subscriptions;
            // callers must handle it.
            if (SecurityDataSource == null || !IsSupported || !ConnectionManager.IsReady)
                return null;

            return SecurityDataSource.GetSubscriptions(userId);
        }

        public static Business.Entities.SaveInfoItem[] SaveSubscriptions(Business.Entities.SubscriptionEntity[] subscriptions)
        {
            // Same guard as GetSubscriptions; a null result means nothing was saved.
            if (SecurityDataSource == null || !IsSupported || !ConnectionManager.IsReady)
                return null;

            return SecurityDataSource.SaveSubscriptions(subscriptions);
        }

        #endregion
    }
}
