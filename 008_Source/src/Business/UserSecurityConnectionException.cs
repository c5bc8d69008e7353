using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The data source refused the user's credentials.
    /// </summary>
    public class UserSecurityConnectionException : Exception
    {
        public UserSecurityConnectionException(string message) : base(message)
        {
        }
    }
}
