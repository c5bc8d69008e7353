using System;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The users of the current data source.
    /// </summary>
    public static class UserManager
    {
        public static string GetUserNameByUserInfoID(Guid userInfoID)
        {
            var user = SecurityManager.SecurityDataSource?.GetUser(userInfoID);

            return user?.UserSecurity?.Name ?? user?.UserAccount?.FullName ?? string.Empty;
        }
    }
}
