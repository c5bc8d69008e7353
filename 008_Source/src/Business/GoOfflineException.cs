using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Raised when the user chooses to work offline instead of retrying a data source that can't be reached.
    /// </summary>
    public class GoOfflineException : Exception
    {
        public GoOfflineException()
        {
        }
    }
}
