using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A kind of notification: finds the current ones and shows one.
    /// </summary>
    public abstract class NotificationInfoDescriptor
    {
        public abstract string ID { get; }

        public virtual bool CanIgnore => true;

        public abstract NotificationInfo[] Refresh();

        public virtual bool View(NotificationInfo notification)
        {
            Kernel.UIService.ShowMessage(notification.Message);
            return true;
        }

        /// <summary>
        /// A notification for each loaded entry whose date, as <paramref name="date"/> reads it, is past.
        /// </summary>
        protected NotificationInfo[] ExpiredEntries(Func<Connection, DateTime?> date, string format)
        {
            var now = DateTime.Now;
            var list = new List<NotificationInfo>();
            foreach (var connection in ConnectionManager.Connections)
            {
                var expiration = date(connection);
                if (expiration.HasValue && expiration.Value < now)
                {
                    list.Add(new NotificationInfo(ID, string.Format(format, connection.Name, FormatManager.FormatDate(expiration.Value, false)), connection));
                }
            }

            return list.ToArray();
        }
    }
}
