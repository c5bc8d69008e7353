using System;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>
    /// What a custom database login is checked against: the user's id, password hash, salt, kind and hash format.
    /// </summary>
    public class UserLoginData
    {
        public Guid UserID { get; set; }

        public string PasswordHash { get; set; }

        public string Salt { get; set; }

        public ServerUserType ServerUserType { get; set; }

        public UserEntityPasswordFormat PasswordFormat { get; set; }
    }
}
