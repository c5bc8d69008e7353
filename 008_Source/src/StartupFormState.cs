namespace Daldevel.RemoteDesktopManager
{
    public enum StartupFormState
    {
        NORMAL,
        MINIMIZED
    }
}
