namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// A running wait progress, told how far the work has come.
    /// </summary>
    public interface IWaitProgress
    {
        void SetProgress(int value);
    }
}
