/*
 * Collects notifications from a fixed set of descriptors and serves the last results. Refresh
 * clears the cached list and asks each descriptor for its notifications. It skips those whose
 * descriptor ID is on the ignored list in the option extension, then raises
 * NotificationListChanged. Count and List read that cache without refreshing it. Ignoring, viewing
 * and editing a notification look up its descriptor or connection by ID, and IgnoreNotification
 * refreshes afterwards.
 */
namespace Daldevel.RemoteDesktopManager.Managers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Daldevel.RemoteDesktopManager.Business;
    using static Daldevel.RemoteDesktopManager.Kernel;
    using Daldevel.Utils;

    public static class NotificationManager
    {
        /// <summary>
        /// Filled once by the static constructor. This order is the order notifications are
        /// gathered in and the order FindDescriptor checks.
        /// </summary>
        private static readonly List<NotificationInfoDescriptor> descriptors = new List<NotificationInfoDescriptor>();
        /// <summary>
        /// Holds the results of the last Refresh, and stays empty until Refresh first runs.
        /// </summary>
        private static readonly List<NotificationInfo> lastNotifications = new List<NotificationInfo>();
        public static event EventHandler NotificationListChanged;

        static NotificationManager()
        {
            descriptors.Add(new NotificationExpiredCreditCardDescriptor());
            descriptors.Add(new NotificationExpiredConnectionDescriptor());
            descriptors.Add(new NotificationExpiredOnlineBackupDescriptor());
            descriptors.Add(new NotificationTrialDescriptor());
            descriptors.Add(new NotificationExpiredWarrantyDescriptor());
            descriptors.Add(new NotificationExpiredSofwareRenewalDescriptor());
        }

        /// <summary>
        /// Reflects the last Refresh only.
        /// </summary>
        public static int Count
        {
            get { return lastNotifications.Count; }
        }

        /// <summary>
        /// Returns a copy, so callers can't alter the cache.
        /// </summary>
        public static NotificationInfo[] List
        {
            get
            {
                return lastNotifications.ToArray();
            }
        }

        /// <summary>
        /// Returns false for null, and otherwise defers to ActionService.CanEdit with the
        /// connection found by ID, which may be null if that connection no longer exists.
        /// </summary>
        public static bool CanEdit(NotificationInfo notification)
        {
            if (notification == null)
            {
                return false;
            }

            var connection = ConnectionManager.FindConnection(notification.ConnectionID);

            return ActionService.CanEdit(connection);
        }

        /// <summary>
        /// Returns true only when the edit dialog ends with OK. The connection is then saved to the
        /// current data source using the notification's SourceDestination.
        /// </summary>
        public static bool Edit(NotificationInfo notification)
        {
            if (!CanEdit(notification))
            {
                return false;
            }

            // Looked up again because CanEdit returns only a bool.
            var connection = ConnectionManager.FindConnection(notification.ConnectionID);

            if (ActionService.EditConnection(connection, false, true) != System.Windows.Forms.DialogResult.OK)
            {
                return false;
            }

            ConnectionManager.SaveConnection(ConnectionManager.DataSource, connection, null, notification.SourceDestination);

            return true;
        }

        public static NotificationInfoDescriptor FindDescriptor(NotificationInfo notification)
        {
            if (notification == null)
            {
                return null;
            }

            return FindDescriptor(notification.DescriptorID);
        }

        /// <summary>
        /// Matches case-insensitively by lower-casing both IDs, and the first match wins. A null or
        /// empty id returns null without scanning.
        /// </summary>
        public static NotificationInfoDescriptor FindDescriptor(String id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return null;
            }

            foreach (var notificationInfoDescriptor in descriptors)
            {
                if (notificationInfoDescriptor.ID.ToLower() == id.ToLower())
                {
                    return notificationInfoDescriptor;
                }
            }

            return null;
        }

        /// <summary>
        /// Ignoring works per descriptor, not per notification: the DescriptorID added here hides
        /// every notification from that descriptor on the next Refresh. Options are not saved in
        /// this method.
        /// </summary>
        public static void IgnoreNotification(NotificationInfo notification)
        {
            if (notification == null)
            {
                return;
            }

            var descriptor = FindDescriptor(notification.DescriptorID);

            if (descriptor == null || !descriptor.CanIgnore)
            {
                return;
            }

            OptionManager.OptionExtension.IgnoredNotificationList.Add(notification.DescriptorID);
            Refresh();
        }

        /// <summary>
        /// Compares the notification's DescriptorID case-insensitively with each ignored entry.
        /// </summary>
        public static bool IsIgnored(NotificationInfo notificationInfo)
        {
            if (notificationInfo == null)
            {
                return false;
            }

            foreach (var ignoredNotification in OptionManager.OptionExtension.IgnoredNotificationList)
            {
                if (StringUtils.AreCaseInsensitiveEquals(ignoredNotification, notificationInfo.DescriptorID))
                {
                    return true;
                }
            }

            return false;
        }

        public static void Refresh()
        {
            // Cleared first, so when connections are neither ready nor offline the cache ends up
            // empty and no change event is raised.
            lastNotifications.Clear();

            if (!ConnectionManager.IsReadyOrOffline)
            {
                return;
            }

            foreach (var notificationInfoDescriptor in descriptors)
            {
                var notifications = notificationInfoDescriptor.Refresh();

                // Descriptors that return null or an empty array add nothing.
                if (ArrayUtils.IsNullOrEmpty(notifications))
                {
                    continue;
                }

                foreach (var notificationInfo in notifications)
                {
                    if (IsIgnored(notificationInfo))
                    {
                        continue;
                    }

                    lastNotifications.Add(notificationInfo);
                }
            }

            OnNotificationListChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Needs a non-null notification, since DescriptorID is read directly. It returns false
        /// when no descriptor matches.
        /// </summary>
        public static bool View(NotificationInfo notification)
        {
            var descriptor = FindDescriptor(notification.DescriptorID);

            if (descriptor != null)
            {
                return descriptor.View(notification);
            }

            return false;
        }

        private static void OnNotificationListChanged(EventArgs e)
        {
            // Copying to a local keeps the null check valid even if the last handler unsubscribes
            // before the call. The sender is null because the class is static.
            var handle = NotificationListChanged;

            if (handle != null)
            {
                handle(null, e);
            }
        }
    }
}
