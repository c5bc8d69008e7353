using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The data source can't be reached; the caller may go on with the offline cache.
    /// </summary>
    public class TryGoOfflineException : UserCancelConnectionException
    {
        public TryGoOfflineException(string message) : base(message)
        {
        }

        public TryGoOfflineException(string message, Exception innerException) : base(message)
        {
        }
    }
}
