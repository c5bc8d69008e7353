namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The host's keyboard: types a key sequence into a window.
    /// </summary>
    public interface ISendKeyService
    {
        void Send(string sequence, int delay, int keyDelay, object target, bool activate);
    }
}
