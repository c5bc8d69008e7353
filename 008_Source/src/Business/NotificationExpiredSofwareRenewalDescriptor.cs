using System;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The application's software renewal (its upgrade period), once it has run out.
    /// </summary>
    public class NotificationExpiredSofwareRenewalDescriptor : NotificationInfoDescriptor
    {
        public override string ID => "ExpiredSoftwareRenewal";

        public override NotificationInfo[] Refresh()
        {
            var expiration = RegistrationManager.UpgradeExpiration;
            if (!expiration.HasValue || expiration.Value >= DateTime.Now)
            {
                return new NotificationInfo[0];
            }

            return new[] { new NotificationInfo(ID, string.Format("The software renewal expired on {0}.", FormatManager.FormatDate(expiration.Value, false))) };
        }
    }
}
