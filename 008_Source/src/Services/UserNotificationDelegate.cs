namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// Receives the notifications posted to the user.
    /// </summary>
    public delegate void UserNotificationDelegate(Core.IUserNotification notification);
}
