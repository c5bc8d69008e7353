namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The notices shown to the user without stopping the work (status tool tips).
    /// </summary>
    public interface IUserNotificationService : IService
    {
        void ShowStatusToolTip(string title, string text, object icon);
    }
}
