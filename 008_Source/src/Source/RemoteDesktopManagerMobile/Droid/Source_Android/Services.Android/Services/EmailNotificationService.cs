/*
 * Forwards subscription reads and saves to the static EmailNotificationManager and holds no state,
 * so every instance behaves identically.
 */
using Daldevel.RemoteDesktopManager.Business.Entities;
using System;

namespace Daldevel.RemoteDesktopManager.Services
{
    public class EmailNotificationService : IEmailNotificationService
    {
        public EmailNotificationService()
        {
        }


        public string ServiceName { get { return "EmailNotificationService"; } }

        public SubscriptionEntity[] GetSubscriptions(Guid userId)
        {
            return RemoteDesktopManager.Managers.EmailNotificationManager.GetSubscriptions(userId);
        }

        /// <summary>
        /// The SaveInfoItem array is the manager's own result, and this wrapper adds no checks on a
        /// null or empty input.
        /// </summary>
        public SaveInfoItem[] SaveSubscriptions(SubscriptionEntity[] subscriptions)
        {
            return RemoteDesktopManager.Managers.EmailNotificationManager.SaveSubscriptions(subscriptions);
        }
    }
}
