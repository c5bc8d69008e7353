using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>The data source cannot be reached; the app goes on offline.</summary>
    public class GoOfflineException : Exception
    {
        public GoOfflineException()
        {
        }
    }
}
