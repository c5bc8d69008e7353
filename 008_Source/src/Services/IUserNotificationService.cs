using Core.Graphics;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IUserNotificationService : IService
    {
        void AddObserver(UserNotificationDelegate notificationDelegate);

        void Post(Core.IUserNotification notification);

        void RemoveObserver(UserNotificationDelegate notificationDelegate);

        void ShowStatusToolTip(System.String title, System.String message, IImage image);
    }
}
