using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Thrown when the user cancels the opening of an entry or a data source.
    /// </summary>
    public class UserCancelConnectionException : Exception
    {
        public UserCancelConnectionException()
        {
        }

        public UserCancelConnectionException(string message)
            : base(message)
        {
        }
    }
}
