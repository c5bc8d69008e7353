using System;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The online backup subscription, once it has run out.
    /// </summary>
    public class NotificationExpiredOnlineBackupDescriptor : NotificationInfoDescriptor
    {
        public override string ID => "ExpiredOnlineBackup";

        public override NotificationInfo[] Refresh()
        {
            var expiration = RDMOManager.OnlineBackupSubscriptionExpiration;
            if (!expiration.HasValue || expiration.Value >= DateTime.Now)
            {
                return new NotificationInfo[0];
            }

            return new[] { new NotificationInfo(ID, string.Format("The online backup subscription expired on {0}.", FormatManager.FormatDate(expiration.Value, false))) };
        }
    }
}
