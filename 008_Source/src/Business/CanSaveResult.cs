namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Whether the user may save an entry at a place, and why not.
    /// </summary>
    public class CanSaveResult
    {
        public CanSaveResult(bool result, string message = null)
        {
            Result = result;
            Message = message;
        }

        public bool Result { get; private set; }

        public string Message { get; private set; }
    }
}
