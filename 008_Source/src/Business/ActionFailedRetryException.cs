using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>A call to a data source failed and is worth another try.</summary>
    public class ActionFailedRetryException : Exception
    {
        public ActionFailedRetryException()
        {
        }
    }
}
