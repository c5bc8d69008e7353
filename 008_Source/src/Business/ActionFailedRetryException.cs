namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Thrown when a sign-in must be tried again.
    /// </summary>
    public class ActionFailedRetryException : System.Exception
    {
        public ActionFailedRetryException()
        {
        }
    }
}
